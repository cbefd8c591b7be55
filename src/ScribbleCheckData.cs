using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The points of an area that painting or foam must cover, in the local space of the object it is
/// set on, with the grid size in pixels they were laid out at.
/// </summary>
public class ScribbleCheckData : ScriptableObject
{
    public List<Vector2> checkPoints = new List<Vector2>();

    public Vector2 gridSize = new Vector2(20, 20);
}
