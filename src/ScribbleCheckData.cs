// ScribbleCheckData: an asset with the grid of check points a foam or scribble tool must cover.
using System.Collections.Generic;
using UnityEngine;

public class ScribbleCheckData : ScriptableObject {
    /// <summary>Check points, in the foam container's local units.</summary>
    public List<Vector2> checkPoints = new List<Vector2>();
    /// <summary>Cell size in pixels; gridSize.x * 0.01 is a point's reach in local units.</summary>
    public Vector2 gridSize;
}
