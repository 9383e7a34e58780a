/*
 * Runs an eye shadow popup with a colouring tool and a draggable decorations tool. The sidebar
 * choice stored in curToolName decides what Update does: with the colour tool, mouse input paints
 * on the RenderTexturePainter, and colour icons change the pen colour. Decorations added to the
 * container get drag handlers that shrink and remove them when they are dropped off the UI layer.
 * On close the layer stops reacting to input, moves to the default sorting layer and is handed to
 * GameData for the makeup view.
 */
using UnityEngine;
using GalneTor;
using DG.Tweening;
using System.Collections;

public class EyeShadowPopupController : BasePopUp
{
    private EyeShadowPopupUIController uiController;
    [Space]
    public SidebarData firstData;
    public RenderTexturePainter painter;
    public Transform decorationContainer;
    public GameObject layerEyeShadow;
    private string curToolName;

    private string effectPencil = "effect/pencil";
    private string[] penColors = new string[] { "#ff1f2a", "#fb26aa", "#4235fb", "#fff100", "#11ee00", "#d13bff", "#fa6f12", "#02fffc", "#853500", "#ffae00" };
    private int defaultColorIndex = 1;
    private bool effectPlayed = false;

    protected override void OnStart()
    {
        uiController = GetComponent<EyeShadowPopupUIController>();
        // The click handler is attached before base.OnStart runs.
        uiController.OnClickIconHandler += OnClickIcon;
        base.OnStart();
        painter.Init();
        // The painter's canvas material gets _BlendSrc set to 1 right after Init.
        painter.canvasMat.SetFloat("_BlendSrc", 1);
        ChangeLipstickColor(defaultColorIndex);
        StartCoroutine(ShowUI());
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockAllSidebarTool();
    }

    IEnumerator ShowUI()
    {
        // Blocks input for the half second before the first sidebar opens.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);
        ReshowSidebar(firstData);
        BlockLayer.Remove();
    }

    public void ChangeLipstickColor(int index)
    {
        painter.paintType = RenderTexturePainter.PaintType.DrawLine;
        // The index is 1-based: index 1 reads penColors[0], so valid indexes run from 1 to 10.
        painter.penColor = Singleton<Helper>.GetInstance().HexToColor(penColors[index - 1]);
    }

    public void ReshowSidebar(SidebarData data)
    {
        uiController.ReloadSidebar(data);
        // Update reads this name to decide whether mouse input paints.
        curToolName = data.name;
        if (data.name != "ToolDecoration")
        {
            // Passing true includes inactive children, so hidden decorations are disabled too.
            foreach (var item in decorationContainer.GetComponentsInChildren<Collider2D>(true))
                item.enabled = false;
            if (itemHandTip)
            {
                // The hint starts after 1 second, moves by (90, 50) over 0.85 seconds, restarts
                // for three loops in total, then is destroyed.
                itemHandTip.DOAnchorPos(itemHandTip.anchoredPosition + new Vector2(90, 50), 0.85f).SetLoops(3, LoopType.Restart).SetDelay(1).OnStart(() =>
                {
                    itemHandTip.gameObject.SetActive(true);
                }).OnComplete(() =>
                {
                    Destroy(itemHandTip.gameObject);
                });
            }
        }
        else
        {
            foreach (var item in decorationContainer.GetComponentsInChildren<Collider2D>(true))
                item.enabled = true;
            if (itemHandTip)
            {
                // The hint is removed at once when the decorations tool is chosen.
                Destroy(itemHandTip.gameObject);
            }
        }
    }

    public bool OnClickIcon(SidebarData data, GameObject item, int index)
    {
        // Returns true only for colour icons; clicks on other tools are reported as unused.
        bool used = false;
        if (data.name == "ToolColour")
        {
            used = true;
            ChangeLipstickColor(index);
        }
        else if (data.name == "TextureTool")
        {
        }
        return used;
    }

    public void OnResetTargetNode(SidebarData data)
    {
        if (data.name == "ToolColour")
        {
            painter.ClearCanvas();
            ChangeLipstickColor(defaultColorIndex);
        }
        else if (data.name == "TextureTool")
        {
        }
    }

    void Update()
    {
        if (string.IsNullOrEmpty(curToolName))
            return;
        if (curToolName == "ToolColour")
        {
            // On the release frame GetMouseButton is already false, so the else branch ends the
            // stroke in that same frame.
            if (Input.GetMouseButton(0))
            {
                painter.Drawing(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                painter.EndDraw();
            }
        }
    }

    public void OnUpdateDecotations()
    {
        if (decorationContainer.childCount <= 0) return;
        // The last child is taken as the newest decoration.
        Transform newTf = decorationContainer.GetChild(decorationContainer.childCount - 1);
        SpriteDrag drag = newTf.gameObject.GetComponent<SpriteDrag>();
        // Removing before adding keeps each handler attached once, even when this runs again for
        // the same object.
        drag.OnEndDragAction -= OnEndDragDecoration;
        drag.OnEndDragAction += OnEndDragDecoration;
        drag.OnDragAction -= OnDragDecoration;
        drag.OnDragAction += OnDragDecoration;
    }

    private void OnEndDragDecoration(SpriteDrag obj)
    {
        obj.transform.localScale = Vector3.one;
        // Looks for UI-layer colliders at the drop point within a depth of plus or minus
        // raycastDepth.
        var hits = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"), -obj.raycastDepth, obj.raycastDepth);
        if (hits == null || hits.Length == 0)
        {
            var temp = obj.transform;
            // Removing the drag component first stops the decoration from being dragged while it
            // shrinks over 0.5 seconds before it is destroyed.
            Destroy(obj);
            temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                Destroy(temp.gameObject);
            });
        }
    }

    private void OnDragDecoration(SpriteDrag obj)
    {
        var hits = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"), -obj.raycastDepth, obj.raycastDepth);
        if (hits == null || hits.Length == 0)
        {
            // Off the UI, the scale changes by up to 0.1 per frame with the sine of the frame
            // count, so the decoration wobbles; over the UI it resets to 1.
            float scale = Mathf.Sin(Time.frameCount) * 0.1f;
            obj.transform.localScale += new Vector3(scale, scale, 0);
        }
        else
        {
            obj.transform.localScale = Vector3.one;
        }
    }

    protected override void OnClose()
    {
        // Colliders and drag components are turned off so the retained layer no longer reacts to
        // input.
        foreach (var item in layerEyeShadow.GetComponentsInChildren<Collider2D>(true))
            item.enabled = false;
        foreach (var item in layerEyeShadow.GetComponentsInChildren<SpriteDrag>(true))
        {
            item.enabled = false;
            item.rayCastCamera = null;
        }
        // Without the true argument, only active sprite renderers are moved.
        foreach (var item in layerEyeShadow.GetComponentsInChildren<SpriteRenderer>())
            item.sortingLayerName = "Default";
        painter.sortingLayerName = "Default";
        // The layer is stored before base.OnClose runs, and the makeup view is refreshed
        // afterwards.
        GameData.Instance.RetainObject(layerEyeShadow, ModelInfo.CLONE_LAYER_LIPSTICK);
        base.OnClose();
        MakeupManager.Instance.viewController.UpdateEyeShadow();
    }
}
