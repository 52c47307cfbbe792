// Scene builder: Joker Bonus.
using UnityEngine;

static partial class Program
{
    static void JokerBonusScene()
    {
    }
}
