using UnityEngine;

namespace FunTripleChance
{
    /// <summary>
    /// Holds the round time that SocketTimer relays for this game.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        public int currentTime;
    }
}
