using UnityEngine;

/// <summary>
/// State a tool handler keeps on a target or a tool between calls: the progress so far and a flag.
/// </summary>
public class HandleTarget : MonoBehaviour
{
    public bool userBool;
    public float userFloat;
}
