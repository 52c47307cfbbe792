// Scene builders: Aviator, Video and Test.
using UnityEngine;

static partial class Program
{
    static void AviatorScene()
    {
    }

    static void VideoScene()
    {
    }

    static void TestScene()
    {
    }
}
