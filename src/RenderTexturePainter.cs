// RenderTexturePainter: a paint canvas without GPU: strokes mark the cells of a grid laid over the painter's area.
using System;
using UnityEngine;

/// <summary>
/// The canvas is canvasSize world units, centred on this transform (rotation and scale are ignored), cut into
/// square cells of cellSize. A brush of radius brushSize marks every cell whose centre it covers, and the cell
/// under its centre. The paint type, textures, colour and material are kept for the renderer; every type marks
/// cells the same way.
/// </summary>
public class RenderTexturePainter : MonoBehaviour {
    public enum PaintType {
        DrawImage,
        DrawLine,
        DrawColorfulLine,
    }

    public PaintType paintType = PaintType.DrawLine;
    /// <summary>The image stamped by DrawImage.</summary>
    public Texture sourceTexture;
    /// <summary>The shape the line modes paint inside.</summary>
    public Texture maskTexture;
    public Color penColor = Color.white;
    /// <summary>Brush radius, in world units.</summary>
    public float brushSize = 0.3f;
    /// <summary>Canvas width and height, in world units.</summary>
    public Vector2 canvasSize = new Vector2(2f, 2f);
    /// <summary>Cell side, in world units.</summary>
    public float cellSize = 0.1f;
    /// <summary>The canvas material; set in the scene (EyeShadowPopupController sets its _BlendSrc).</summary>
    public Material canvasMat;
    public string sortingLayerName = "Default";
    public int sortingOrder;

    /// <summary>
    /// The grid, [column, row] from the bottom left; true where painted. It is held by a shared object, as the
    /// render texture is, so a copy of the painter shows the same paint.
    /// </summary>
    public bool[,] cells { get { return grid ? grid.cells : null; } }
    [SerializeField, HideInInspector]
    private PaintGrid grid;

    public class PaintGrid : ScriptableObject {
        public bool[,] cells;
    }

    private bool drawing;
    private Vector3 lastPoint;

    /// <summary>
    /// Makes an empty canvas.
    /// </summary>
    public void Init() {
        int w = Mathf.Max(1, Mathf.CeilToInt(canvasSize.x / cellSize));
        int h = Mathf.Max(1, Mathf.CeilToInt(canvasSize.y / cellSize));
        grid = ScriptableObject.CreateInstance<PaintGrid>();
        grid.cells = new bool[w, h];
        drawing = false;
    }

    /// <summary>
    /// Paints at a screen point (through camera, or Camera.main); within one stroke it paints the line from the
    /// previous point.
    /// </summary>
    public void Drawing(Vector3 screenPos, Camera camera = null) {
        if (null == cells) Init();
        Camera cam = camera ? camera : Camera.main;
        Vector3 p = cam.ScreenToWorldPoint(screenPos);
        p.z = 0f;
        if (drawing) {
            float step = Mathf.Max(cellSize * 0.5f, 0.001f);
            int n = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(lastPoint, p) / step));
            for (int i = 1; i <= n; i++) {
                Stamp(Vector3.Lerp(lastPoint, p, (float)i / n));
            }
        } else {
            Stamp(p);
        }
        drawing = true;
        lastPoint = p;
    }

    /// <summary>
    /// Ends the stroke; the next Drawing starts a new one.
    /// </summary>
    public void EndDraw() {
        drawing = false;
    }

    public void ClearCanvas() {
        if (null == cells) Init();
        Array.Clear(cells, 0, cells.Length);
        drawing = false;
    }

    /// <summary>
    /// The share of cells painted, 0..1.
    /// </summary>
    public float CoveredShare() {
        if (null == cells) return 0f;
        int count = 0;
        foreach (bool c in cells) {
            if (c) count++;
        }
        return count / (float)cells.Length;
    }

    private void Stamp(Vector3 world) {
        int w = cells.GetLength(0);
        int h = cells.GetLength(1);
        float x = world.x - transform.position.x + canvasSize.x * 0.5f;
        float y = world.y - transform.position.y + canvasSize.y * 0.5f;
        int cx = Mathf.FloorToInt(x / cellSize);
        int cy = Mathf.FloorToInt(y / cellSize);
        if (cx >= 0 && cx < w && cy >= 0 && cy < h) cells[cx, cy] = true;
        int r = Mathf.CeilToInt(brushSize / cellSize);
        for (int i = Mathf.Max(0, cx - r); i <= Mathf.Min(w - 1, cx + r); i++) {
            for (int j = Mathf.Max(0, cy - r); j <= Mathf.Min(h - 1, cy + r); j++) {
                float dx = (i + 0.5f) * cellSize - x;
                float dy = (j + 0.5f) * cellSize - y;
                if (dx * dx + dy * dy <= brushSize * brushSize) cells[i, j] = true;
            }
        }
    }
}
