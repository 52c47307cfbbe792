// Scene builder: 7 Up 7 Down.
using UnityEngine;

static partial class Program
{
    static void SevenUpSevenDownScene()
    {
    }
}
