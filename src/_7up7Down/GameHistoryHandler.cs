using UnityEngine;
using UnityEngine.UI;

namespace _7up7Down
{
    /// <summary>
    /// Singleton that holds the draw history strip: one card image per past result.
    /// </summary>
    public class GameHistoryHandler : MonoBehaviour
    {
        public Transform m_HistoryBaseParent;
        public Image m_HistoryPrefab;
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
            foreach (Transform historyItem in m_HistoryBaseParent)
                Destroy(historyItem.gameObject);
        }

        /// <summary>
        /// The card art is the header cards' own, loaded from Resources under "7up7Down/" plus the
        /// card id. A missing sprite is logged and the item keeps the prefab's sprite.
        /// </summary>
        public void AddHistoryItem(string result)
        {
            Image historyItem = Instantiate(m_HistoryPrefab, m_HistoryBaseParent);
            Sprite cardSprite = Resources.Load<Sprite>("7up7Down/" + result);
            if (cardSprite == null)
            {
                Debug.LogWarning("Card sprite not found at Resources/7up7Down/" + result);
                return;
            }
            historyItem.sprite = cardSprite;
        }
    }
}
