/*
 * Holds the text field that shows one history entry's result string.
 */
using UnityEngine;
using TMPro;

namespace FunTripleChance
{
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_HistoryResult;
    }

}
