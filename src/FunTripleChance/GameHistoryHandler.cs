/*
 * Keeps one scene-wide instance that fills three UI containers with history entries, one container
 * per digit group. Each Add call clones the history prefab held by UIManager under the matching
 * parent and writes the given text into the clone's result field. ClearAllData destroys every
 * entry under all three parents.
 */
using UnityEngine;
using TMPro;

namespace FunTripleChance
{
    public class GameHistoryHandler : MonoBehaviour
    {
        [Header("History Base Parents")]
        public Transform singleDigitParent;
        public Transform doubleDigitParent;
        public Transform tripleDigitParent;
        public static GameHistoryHandler Instance { get; private set; } // Singleton instance
        /// <summary>
        /// The first instance to wake becomes Instance; any later copy destroys its own GameObject,
        /// so Instance keeps pointing at the first one.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this; // Assign instance
                Debug.Log("GameHistoryHandler: Instance set.");
            }
            else
            {
                Debug.LogWarning("GameHistoryHandler: Duplicate instance detected. Destroying this one.");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the parents still report their old
        /// children until then.
        /// </summary>
        public void ClearAllData()
        {
            foreach (Transform child in singleDigitParent)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in doubleDigitParent)
            {
                Destroy(child.gameObject);
            }            
            foreach (Transform child in tripleDigitParent)
            {
                Destroy(child.gameObject);
            }

        }
        /// <summary>
        /// Each new entry is added as the last child of singleDigitParent. UIManager.Instance must
        /// already be set when this is called.
        /// </summary>
        public void AddSingleDigitHistory(string value)
        {
            HistoryBase currentHistory = Instantiate(UIManager.Instance.historyPrefab, singleDigitParent);
            currentHistory.m_HistoryResult.text = value;

        }
        public void AddDoubleDigitHistory(string value)
        {
            HistoryBase currentHistory = Instantiate(UIManager.Instance.historyPrefab, doubleDigitParent);
            currentHistory.m_HistoryResult.text = value;
        }        
        public void AddTripleDigitHistory(string value)
        {
            HistoryBase currentHistory = Instantiate(UIManager.Instance.historyPrefab, tripleDigitParent);
            currentHistory.m_HistoryResult.text = value;
        }
    }

    
}
