/*
 * Holds the text field that shows a chip value.
 */
using TMPro;
using UnityEngine;

namespace TitliSorat
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
