/*
 * Holds the image that a history item shows for one result.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TitliSorat
{
    public class HistoryBase : MonoBehaviour
    {
        public Image BetHistoryImage;
    }
}
