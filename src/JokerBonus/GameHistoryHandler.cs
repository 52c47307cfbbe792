/*
 * Single scene instance that adds one cloned history prefab per integer result under a parent
 * transform and can clear them all.
 */
using UnityEngine;

namespace JokerBonus
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public Transform m_HistoryBaseParent;
        public static GameHistoryHandler Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void ClearAllData()
        {
            // Destroy takes effect at frame end, so iterating the parent's children while
            // destroying them is allowed.
            foreach (Transform historyItem in m_HistoryBaseParent)
                Destroy(historyItem.gameObject);
        }

        public void AddHistoryItem(int result)
        {
            HistoryBase historyItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            historyItem.m_HistoryResult.text = result.ToString();
        }
    }
}
