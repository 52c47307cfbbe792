using UnityEngine;

namespace FunTripleChance
{
    /// <summary>
    /// Holds the history row prefab that GameHistoryHandler clones.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public static UIManager Instance { get; private set; }

        public HistoryBase historyPrefab;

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
    }
}
