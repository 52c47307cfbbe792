using UnityEngine;

namespace GiantJackPot
{
    /// <summary>
    /// Singleton that holds the draw history strip.
    /// </summary>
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
            foreach (Transform _items in m_HistoryBaseParent)
                Destroy(_items.gameObject);
        }

        public void AddHistoryItem(int result)
        {
            HistoryBase _s = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            _s.m_HistoryResult.text = result.ToString();
        }
    }
}
