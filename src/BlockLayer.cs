using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every instance registers itself in a static list on Awake.
/// </summary>
public class BlockLayer : MonoBehaviour
{
    static List<BlockLayer> blocks = new List<BlockLayer>();

    private void Awake()
    {
        blocks.Add(this);
    }

    public static void Show(string name = "BlockLayer2")
    {
    }

    public static void Remove(float delay = 0)
    {
    }
}
