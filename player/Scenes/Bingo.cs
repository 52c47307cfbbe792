// Scene builder: Bingo.
using UnityEngine;

static partial class Program
{
    static void BingoScene()
    {
    }
}
