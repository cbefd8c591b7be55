// The start: does the engine's part and no more. It runs the stand-in player loop, printing what the
// game logs and each scene load.
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Debug.Log("[start] launch scene");
        PlayerLoop.Run(1);
        return 0;
    }
}
