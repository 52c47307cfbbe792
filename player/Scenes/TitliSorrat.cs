// Scene builder: Titli Sorrat.
using UnityEngine;

static partial class Program
{
    static void TitliSorratScene()
    {
    }
}
