using TMPro;
using UnityEngine;

namespace JokerBonus
{
    /// <summary>
    /// Holds the result text of a single history entry.
    /// </summary>
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_HistoryResult;
    }
}
