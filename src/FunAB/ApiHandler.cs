using UnityEngine;

namespace FunAB
{
    /// <summary>
    /// Holds the round time that SocketTimer relays for this game.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        public int currentTime;
    }
}
