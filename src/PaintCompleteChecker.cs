// PaintCompleteChecker: measures how much of the RenderTexturePainter on the same object is painted.
using UnityEngine;

public class PaintCompleteChecker : MonoBehaviour {
    private RenderTexturePainter painter;
    private float progress;

    /// <summary>
    /// The share of the painter's cells covered (0..1), as read at the last Drawing or EndDraw.
    /// </summary>
    public float Progress {
        get { return progress; }
    }

    private RenderTexturePainter Painter {
        get {
            if (null == painter) painter = GetComponent<RenderTexturePainter>();
            return painter;
        }
    }

    /// <summary>
    /// Checks the coverage after a stroke point (screenPos) was painted.
    /// </summary>
    public void Drawing(Vector3 screenPos) {
        progress = Painter.CoveredShare();
    }

    /// <summary>
    /// Checks the coverage at the end of a stroke.
    /// </summary>
    public void EndDraw() {
        progress = Painter.CoveredShare();
    }
}
