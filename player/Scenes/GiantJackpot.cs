// Scene builder: Giant Jackpot.
using UnityEngine;

static partial class Program
{
    static void GiantJackpotScene()
    {
    }
}
