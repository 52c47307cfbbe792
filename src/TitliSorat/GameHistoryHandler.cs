/*
 * Shows past results as a row of images under m_HistoryBaseParent, adding one item per result, and
 * exposes a single instance for other code.
 */
using UnityEngine;
namespace TitliSorat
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
                // A second handler destroys its GameObject and leaves the first one as Instance.
                Destroy(gameObject);
            }
        }

        public void ClearAllData()
        {
            // Destroy takes effect at the end of the frame, so removing children while looping
            // over them is allowed and the items still exist until then.
            foreach (Transform historyItem in m_HistoryBaseParent)
                Destroy(historyItem.gameObject);
        }

        /// <summary>
        /// Results 1 to 12 pick the sprites Bet1 to Bet12 from UIManager. Any other value still
        /// adds an item, which keeps the prefab's own image.
        /// </summary>
        public void AddHistoryItem(int result)
        {
            // Each new item becomes the last child of the parent, after earlier results.
            var historyItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            switch (result)
            {
                case 1:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet1;
                    break;
                case 2:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet2;
                    break;
                case 3:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet3;
                    break;
                case 4:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet4;
                    break;
                case 5:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet5;
                    break;
                case 6:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet6;
                    break;
                case 7:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet7;
                    break;
                case 8:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet8;
                    break;
                case 9:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet9;
                    break;
                case 10:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet10;
                    break;
                case 11:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet11;
                    break;
                case 12:
                    historyItem.BetHistoryImage.sprite = UIManager.Instance.Bet12;
                    break;
                default:
                    break;
            }
        }
    }
}
