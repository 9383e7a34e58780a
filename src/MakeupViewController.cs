/*
 * Runs the scene side of one makeup level. Each drag tool's hover callback animates the face or
 * the tool. When a step is finished, the callback sends the tool home with BackPosition and adds a
 * one-shot handler to the drager's OnTweenOverAction. That handler then reports the step to
 * MakeupUIController through SetToolDone, or swaps items on the bench. Two pick-and-drop tools
 * hold their carried piece in tranMeiMao or tranYaTao, and while that field is non-null their
 * Start/End bench toggles do nothing. GetModel snapshots the finished face, and UpdateEyeShadow
 * rebuilds two lipstick layers from the clone stored under CLONE_LAYER_LIPSTICK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using Random = UnityEngine.Random;

public class MakeupViewController : BaseView
{
    /// <summary>
    /// Manager and uiController are assigned in Start, so any handler that uses uiController
    /// depends on Start having already run.
    /// </summary>
    MakeupManager Manager;
    MakeupUIController uiController;

    [Space]
    public ActionKit kitModel = null;
    public GameObject layerModel = null;
    public Image imgMeiMaoJiaHold = null;
    public Image imgMeiMaoJiaNormal = null;
    /// <summary>
    /// Tray that dropped MeiMao pieces are reparented under; it moves in and out with the tool's
    /// start and end events.
    /// </summary>
    public ActionKit kitTuoPan = null;
    public ActionKit kitTuoPanYaTao = null;

    /// <summary>
    /// OnCloseAcneWidget scans this array after each removal and reports ToolDouDou once no entry
    /// is active.
    /// </summary>
    public GameObject[] acnes = null;
    public SpriteRenderer spriteChunMao = null;
    public SpriteRenderer spriteChunMaoMiLa = null;
    public SpriteRenderer spriteMask = null;
    public SpriteRenderer spriteQueBan = null;
    /// <summary>
    /// Its children act as animation frames; ShowChunMaoTie keeps at most one of them active.
    /// </summary>
    public Transform tranChunMaoTiePanel = null;

    [Space]
    public Transform layerEyeShadow = null;

    /// <summary>
    /// Entries are set to null as pieces are picked up, so ShowZaiMeiMaoTips stops counting them.
    /// </summary>
    public GameObject[] zaMeiMaoLeft = null;
    public GameObject[] zaMeiMaoRight = null;
    public GameObject arrowLeft = null;
    public GameObject arrowRight = null;

    public GameObject itemTowel = null;
    public GameObject itemHair = null;
    public GameObject itemMask = null;
    public SpriteRenderer[] item_stencils = null;

    public ActionKit kitClock = null;

    /// <summary>
    /// The MeiMao piece the tool is carrying, or null when the tool is empty; a non-null value
    /// turns the Start/End toggles into no-ops.
    /// </summary>
    Transform tranMeiMao = null;
    Transform tranYaTao = null;
    /// <summary>
    /// Both lipstick layers belong to this view and are destroyed and replaced on every
    /// UpdateEyeShadow.
    /// </summary>
    GameObject layerLipstickL = null;
    GameObject layerLipstickR = null;

    private void Start()
    {
        Manager = MakeupManager.Instance;
        uiController = Manager.uiController;
        // 10 is the scale the mask uses during the level; GetModel switches it to 2.72 only for
        // the length of the clone and then sets it back to 10.
        itemMask.transform.localScale = Vector3.one * 10.0f;
    }

    public void OnEnter()
    {
        kitModel.MoveIn(1.0f, delegate {
			AudioManager.Instance.PlaySoundEffect("lv3/1", 1.0f, 0.0f);
		});
    }

    public void OnExit()
    {

    }

    /// <summary>
    /// The CloneObject call sits between a temporary state and its restore. Before it, the towel is
    /// hidden, the hair is shown and the mask is at 2.72; after it, the towel, hair and mask scale
    /// of 10 are put back. The clone therefore reflects the temporary look, not the in-level one.
    /// </summary>
    public GameObject GetModel()
    {
        itemTowel.SetActive(false);
        itemHair.SetActive(true);
		itemMask.transform.localScale = Vector3.one * 2.72f;
        GameObject model = GameData.Instance.CloneObject(layerModel, ModelInfo.CLONE_MODEL_PLAYER, false);
        GameData.Instance.RemoveObject(ModelInfo.CLONE_MODEL_PLAYER, false);
        itemTowel.SetActive(true);
        itemHair.SetActive(false);
        itemMask.transform.localScale = Vector3.one * 10.0f;
        // Once the level state is restored, every stencil takes the towel renderer's material, and
        // after that the mask is turned off.
        foreach(SpriteRenderer stencil in item_stencils)
        {
            stencil.material = itemTowel.GetComponent<SpriteRenderer>().material;
        }
        itemMask.SetActive(false);

        // Each sprite of the clone moves to the "UI" layer with the same +95 shift, which keeps
        // the sprites' order relative to each other; orders 0 and 3 become 95 and 98.
        SpriteRenderer[] renders = model.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer rd in renders)
        {
            rd.sortingLayerName = "UI";
            rd.sortingOrder += 95;
        }
        // Painters get the same +95 so that painted layers stay in the same position relative to
        // the sprites they were drawn between.
        RenderTexturePainter[] rtps = model.GetComponentsInChildren<RenderTexturePainter>();
        foreach (RenderTexturePainter rtp in rtps)
        {
            rtp.sortingLayerName = "UI";
            rtp.sortingOrder += 95;
        }

        // DestroyImmediate removes the PreloadKit components before the model is returned, not at
        // the end of the frame.
        PreloadKit[] kits = model.GetComponentsInChildren<PreloadKit>();
        foreach (PreloadKit kit in kits)
        {
            DestroyImmediate(kit);
        }

        //clone and remove makeup
        RetainLayerMakeup(model);

        return model;
    }

    /// <summary>
    /// Work continues in a coroutine, so the makeup clone is stored only after GetModel has already
    /// returned.
    /// </summary>
    void RetainLayerMakeup(GameObject model)
    {
        StartCoroutine(OnRetainLayerMakeup(model));
    }
    /// <summary>
    /// LayerMakeup is found before the first wait. It is cloned under CLONE_MODEL_MAKEUP at the end
    /// of a frame, and the clone is retained only at the end of the next frame, after the
    /// RemoveObject call.
    /// </summary>
    IEnumerator OnRetainLayerMakeup(GameObject model)
    {
        GameObject makeup = model.transform.Find("LayerMakeup").gameObject;
        yield return new WaitForEndOfFrame();
        if (null != makeup)
        {
            GameObject clone = GameData.Instance.CloneObject(makeup, ModelInfo.CLONE_MODEL_MAKEUP, true);
            GameData.Instance.RemoveObject(ModelInfo.CLONE_MODEL_MAKEUP, false);
            yield return new WaitForEndOfFrame();
            GameData.Instance.RetainObject(clone, ModelInfo.CLONE_MODEL_MAKEUP);
        }
    }

    /// <summary>
    /// When visible is true, this starts the countdown, which calls callback once it finishes.
    /// </summary>
    void ShowClock(bool visible, Action callback = null)
    {
        if (visible)
        {
            StartCoroutine(OnShowClock(callback));
        }
        else
        {
            StopCoroutine(OnShowClock(callback));
        }
    }

    /// <summary>
    /// Timing is MoveIn, then kitClock.duration + 0.2 s, then one second per child, then MoveOut
    /// and duration again before callback runs; with 3 children and a duration of 0.5 s that adds
    /// up to about 0.7 + 3 + 0.5 = 4.2 s.
    /// </summary>
    IEnumerator OnShowClock(Action callback = null)
    {
        kitClock.MoveIn();
        yield return new WaitForSeconds(kitClock.duration + 0.2f);
        AudioManager.Instance.PlaySoundEffect("effect/ticking", 1.0f, 0.0f);
        // Children are counted down from the last index to the first; each one is reset, scaled
        // in, left up for one second and then hidden.
        for (int i = kitClock.transform.childCount - 1; i >= 0; --i)
        {
            ActionKit kit = kitClock.transform.GetChild(i).GetComponent<ActionKit>();
            kit.ResetState();
            kit.ResetScale();
            kit.ScaleIn();
            yield return new WaitForSeconds(1.0f);
            kit.gameObject.SetActive(false);
        }
        kitClock.MoveOut();
        yield return new WaitForSeconds(kitClock.duration);
        if(null != callback)
        {
            callback();
        }
    }

    /// <summary>
    /// Dropping LipDiy1 back returns early, which leaves the sidebar as it was.
    /// </summary>
    protected override void OnSidebarToolBack(UGUIDrag drager)
    {
        //custom event for lipcase
        if(drager.name == "LipDiy1")
        {
            return;
        }

        // Every other tool reloads the sidebar from the SidebarData on the dragged object.
        SidebarData data = drager.gameObject.GetComponent<SidebarData>();
        uiController.SwitchToSidebar(true);
        uiController.ReloadSidebar(data);
    }

    /// <summary>
    /// Both arrows are always hidden first. When visible is true, each arrow comes back only if its
    /// side still has a non-null, active entry, so the arrow vanishes once that side's last piece
    /// has been picked up.
    /// </summary>
    public void ShowZaiMeiMaoTips(bool visible)
    {
        arrowLeft.SetActive(false);
        arrowRight.SetActive(false);
        if (!visible) return;

        foreach (GameObject left in zaMeiMaoLeft)
        {
            if (null != left && left.activeSelf)
            {
                arrowLeft.SetActive(true);
                break;
            }
        }
        foreach (GameObject right in zaMeiMaoRight)
        {
            if (null != right && right.activeSelf)
            {
                arrowRight.SetActive(true);
                break;
            }
        }
    }

    void PlayRandomSound()
    {
        string[] sounds = {"lv3/4", "lv3/5"};
        GamePageManager.gamePageInstance.SetSounds(sounds);
        GamePageManager.gamePageInstance.PlayRandomSound();
    }

    /// <summary>
    /// This method has two roles. Over "collider_tuopan" it drops the carried piece. Anywhere else
    /// it picks one up, but only while the tool is empty, so a second piece can't be grabbed while
    /// one is held.
    /// </summary>
    public void OnHoverMeiMaoJia(CollisionTriggerTool tool)
    {
        if(tool.currentCollider.name == "collider_tuopan")
        {
            OnHoverTuoPanAndMeiMaoJia(tool);
            return;
        }
        if (null != tranMeiMao) return;

        PlayRandomSound();
        BlockLayer.Show("BlockLayer2");
        Transform col = tool.currentCollider.transform;
        RectTransform target = tool.drager.dragTarget;
        float dur = 0.4f;
        Sequence seq = DOTween.Sequence();
        // Path moves are queued only when the collider has two or more children; with fewer
        // children no move is appended before OnComplete runs.
        if (col.childCount >= 2)
        {
            for (int i = 0; i < col.childCount; ++i)
            {
                // Each step moves the drag target to a child point plus orginToTriggerOffset at
                // 0.4 s per point, so three points take 1.2 s.
                seq.Append(target.DOMove(col.GetChild(i).position + tool.drager.orginToTriggerOffset, dur));
            }
        }
        seq.Play().OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("effect/tape", 1.0f, 0.0f);
            // The piece is the collider's parent. Its sorting order goes up by 101 so it draws
            // above the face while carried, and the drop path subtracts the same 101.
            tranMeiMao = col.parent;
            SpriteRenderer render = tranMeiMao.GetComponent<SpriteRenderer>();
            render.sortingLayerName = "UI";
            render.sortingOrder += 101;
            // Reparenting to the drag target makes the piece follow the tool, and turning off the
            // collider stops the same spot from being picked again.
            tranMeiMao.SetParent(target);
            col.gameObject.SetActive(false);
            tranMeiMao.position = tool.drager.triggerPos.position;

            //hide mei mao tip
            for (int i = 0; i < zaMeiMaoLeft.Length; ++i)
            {
                GameObject obj = zaMeiMaoLeft[i];
                if (null != obj && obj.name == tranMeiMao.name)
                {
                    zaMeiMaoLeft[i] = null;
                    break;
                }
            }
            for (int i = 0; i < zaMeiMaoRight.Length; ++i)
            {
                GameObject obj = zaMeiMaoRight[i];
                if (null != obj && obj.name == tranMeiMao.name)
                {
                    zaMeiMaoRight[i] = null;
                    break;
                }
            }

            imgMeiMaoJiaNormal.gameObject.SetActive(false);
            imgMeiMaoJiaHold.gameObject.SetActive(true);

            // While a piece is carried, the tool stays where it is released instead of returning;
            // the drop path sets this back to true.
            tool.drager.releaseAutoBack = false;
			BlockLayer.Remove();
        });
    }
    /// <summary>
    /// tranMeiMao is cleared before the tween starts, so a repeat hover during the 0.5 s flight
    /// returns early. The end point is offset by x in [-2, 2] and y in [-0.1, 0.1]; rolls of 3.0
    /// and 0.05 give (+1.0, -0.05).
    /// </summary>
    public void OnHoverTuoPanAndMeiMaoJia(CollisionTriggerTool tool)
    {
        if (null == tranMeiMao) return;

        imgMeiMaoJiaNormal.gameObject.SetActive(true);
        imgMeiMaoJiaHold.gameObject.SetActive(false);

        tool.drager.releaseAutoBack = true;
        Transform meimao = tranMeiMao;
        tranMeiMao = null;
        Collider2D col = tool.currentCollider;
        RectTransform target = tool.drager.dragTarget;
        Vector3 endPos = col.transform.position;
        float randomX = -2.0f + Random.Range(0.0f, 4.0f);
        float randomY = -0.1f + Random.Range(0.0f, 0.2f);
        endPos += new Vector3(randomX, randomY, 0f);
        meimao.SetParent(kitTuoPan.transform);
        SpriteRenderer render = meimao.GetComponent<SpriteRenderer>();
        render.sortingOrder -= 101;
        float dur = 0.5f;
        meimao.DOMoveX(endPos.x, dur);
        meimao.DOMoveY(endPos.y, dur).OnComplete(() =>
        {
            // Each finished drop counts once. On exactly the sixth, the tool is locked and sent
            // home, and ToolMeiMaoJia is reported only after that return tween ends.
            ++countMeiMao;
            if(countMeiMao == 6)
            {
                tool.enabled = false;
                tool.SetDragEnable(false);
                tool.drager.SetDefalutCachePosition();
                // Removing the handler before adding it stops a double subscription, and the
                // handler also removes itself, so it runs once per return; the other handlers
                // below follow the same pattern.
                tool.drager.OnTweenOverAction -= OnHoverMeiMaoJiaBack;
                tool.drager.OnTweenOverAction += OnHoverMeiMaoJiaBack;
                tool.drager.BackPosition();
            }
        });
    }
    void OnHoverMeiMaoJiaBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHoverMeiMaoJiaBack;
        uiController.SetToolDone("ToolMeiMaoJia");
    }

    /// <summary>
    /// Does nothing while a piece is carried, so the bench and tray stay put between pickup and
    /// drop.
    /// </summary>
    public void OnToolMeiMaoJiaStart()
    {
        if (null != tranMeiMao) return;
        uiController.ToggleBench(false);
        kitTuoPan.MoveIn();
        ShowZaiMeiMaoTips(true);
    }
    public void OnToolMeiMaoJiaEnd()
    {
        if (null != tranMeiMao) return;
        uiController.ToggleBench(true);
        kitTuoPan.MoveOut();
        ShowZaiMeiMaoTips(false);
    }

    int countMeiMao = 0;
    /// <summary>
    /// The tool is locked while the popup opens. After the 0.8 s delay the tool is hidden, sent
    /// home and unlocked; OnCloseAcneWidget shows it again.
    /// </summary>
    public void OnHoverAcne(CollisionTriggerTool tool)
    {
        tool.enabled = false;
        tool.SetDragEnable(false);
        Sequence seqAcne = DOTween.Sequence();
        ShowAcnePopupWidget(tool);
        seqAcne.SetDelay(0.8f);
        seqAcne.Play();
        seqAcne.OnComplete(
            () =>
            {
                tool.gameObject.SetActive(false);
                tool.drager.BackPosition();
                tool.SetDragEnable(true);
                tool.enabled = true;
            }
        );
    }
    void OnToolAcneBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnToolAcneBack;
    }

    public void ShowAcnePopupWidget(CollisionTriggerTool tool)
    {
        // The popup keeps the triggering tool and calls OnCloseAcneWidget with it when it closes.
        AcnePopup popup = BasePopUp.Show<AcnePopup>("AcnePopup", tool.currentCollider.transform);
        popup.trigger = tool;
        popup.OnCloseCallback += OnCloseAcneWidget;
    }
    /// <summary>
    /// currentCollider is read before only the collider component is destroyed, so that spot stops
    /// triggering while its GameObject shrinks over 0.2 s. The particle plays right away, not after
    /// the shrink.
    /// </summary>
    public void OnCloseAcneWidget(CollisionTriggerTool tool, bool done)
    {
        tool.gameObject.SetActive(true);

        if (done)
        {
            GameObject acne = tool.currentCollider.gameObject;
            GameObject.Destroy(tool.currentCollider);
            acne.transform.DOScale(Vector3.zero, 0.2f).OnComplete(() =>
            {
                acne.SetActive(false);
                bool allDone = true;
                // Every entry is checked, so ToolDouDou is reported only after the last active
                // acne has been hidden.
                for (int i = 0; i < acnes.Length; ++i)
                {
                    if (acnes[i].activeSelf)
                    {
                        allDone = false;
                    }
                }
                if (allDone)
                {
                    uiController.SetToolDone("ToolDouDou");
                }
            });
            GamePageManager.PlayParticle(EGameParticle.TOGETHER, acne.transform.position);
        }
    }

    /// <summary>
    /// Each hover adds 0.1 alpha, capped at 1, so starting from 0 it takes about ten hover calls.
    /// Once alpha reaches 1, the tool is locked and sent home.
    /// </summary>
    public void OnHoverChunMaoMiLa(CollisionTriggerTool tool)
    {
        if (spriteChunMaoMiLa.color.a < 1.0f)
        {
            Color color = spriteChunMaoMiLa.color;
            color.a += 0.1f;
            if (color.a >= 1.0f)
            {
                color.a = 1.0f;
            }
            spriteChunMaoMiLa.color = color;
        }
        if (spriteChunMaoMiLa.color.a >= 1.0f)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.drager.OnTweenOverAction -= OnHoverChunMaoMiLaBack;
            tool.drager.OnTweenOverAction += OnHoverChunMaoMiLaBack;
            tool.drager.BackPosition();
        }
    }

    /// <summary>
    /// Swaps bench item ToolMiLa for ToolMiLa2 and reports no step here; the completion is reported
    /// after the ToolMiLa2 step instead.
    /// </summary>
    void OnHoverChunMaoMiLaBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHoverChunMaoMiLaBack;
        BenchKit kitBench = uiController.layerBench.GetComponent<BenchKit>();
        GameObject item = kitBench.GetItem("ToolMiLa");
        item.SetActive(false);
        item = kitBench.GetItem("ToolMiLa2");
        item.SetActive(true);
        kitBench.JumpItem(item, 0.25f);
        GamePageManager.PlayParticle(EGameParticle.TOGETHER, item.transform.position);
    }

    /// <summary>
    /// Only the child at index is shown, and an index equal to childCount hides all of them.
    /// </summary>
    void ShowChunMaoTie(int index)
    {
        for (int i = 0; i < tranChunMaoTiePanel.childCount; ++i)
        {
            bool visible = i == index;
            Transform child = tranChunMaoTiePanel.GetChild(i);
            child.gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// The tool is disabled and both lip sprites are hidden before the frame sequence starts.
    /// </summary>
    public void OnHoverChunMaoMiLaTie(CollisionTriggerTool tool)
    {
        tool.enabled = false;
        tool.SetTouchEnable(false);
        spriteChunMao.gameObject.SetActive(false);
        spriteChunMaoMiLa.gameObject.SetActive(false);
        StartCoroutine(OnHoverChunMaoMiLaTieHandle(tool));
    }

    IEnumerator OnHoverChunMaoMiLaTieHandle(CollisionTriggerTool tool)
    {
        tool.drager.dragTarget.gameObject.SetActive(false);
        // The loop runs up to and including childCount. With 3 children it shows frames 0, 1 and 2
        // for 0.5 s each, then i = 3 hides them all, taking 2 s in total; the tape sound plays on
        // frame 1.
        for (int i = 0; i <= tranChunMaoTiePanel.childCount; ++i)
        {
            ShowChunMaoTie(i);
            if(i == 1)
            {
                AudioManager.Instance.PlaySoundEffect("effect/tape", 1.0f, 0.0f);
            }
            yield return new WaitForSeconds(0.5f);
        }
        tool.drager.OnTweenOverAction -= OnHoverChunMaoMiLaTieBack;
        tool.drager.OnTweenOverAction += OnHoverChunMaoMiLaTieBack;
        tool.drager.BackPosition();
    }

    void OnHoverChunMaoMiLaTieBack(UGUIDrag drager)
    {
        // Brings back the drag target that was hidden when the frame sequence began.
        drager.dragTarget.gameObject.SetActive(true);
        drager.OnTweenOverAction -= OnHoverChunMaoMiLaTieBack;
        uiController.SetToolDone("ToolMiLa2");
    }

    //mian mo
    bool hoverMianMoDone = false;
    /// <summary>
    /// Uses the same 0.1-per-hover fade as the lip layer, this time on spriteMask. Setting
    /// hoverMianMoDone makes the Start/End toggles do nothing from then on.
    /// </summary>
    public void OnHoverMianMo(CollisionTriggerTool tool)
    {
        if (spriteMask.color.a < 1.0f)
        {
            Color color = spriteMask.color;
            color.a += 0.1f;
            if (color.a >= 1.0f)
            {
                color.a = 1.0f;
            }
            spriteMask.color = color;
        }
        if (spriteMask.color.a >= 1.0f)
        {
            hoverMianMoDone = true;
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.drager.OnTweenOverAction -= OnHoverMianMoBack;
            tool.drager.OnTweenOverAction += OnHoverMianMoBack;
            tool.drager.BackPosition();
        }
    }

    /// <summary>
    /// The BlockLayer shown here stays up for the whole clock countdown and is removed in its
    /// callback, which also brings the bench back.
    /// </summary>
    void OnHoverMianMoBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHoverMianMoBack;
        BlockLayer.Show("BlockLayer2");
        ShowClock(true, delegate {
            BlockLayer.Remove();
            uiController.ToggleBench(true);
            StartCoroutine(OnHoverMianMoDone());
        });
    }

    /// <summary>
    /// Holds a one-second block and then swaps ToolMianMo for ToolMianMo2 on the bench.
    /// </summary>
    IEnumerator OnHoverMianMoDone()
    {
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(1.0f);
		BlockLayer.Remove();
        BenchKit kitBench = uiController.layerBench.GetComponent<BenchKit>();
        GameObject item = kitBench.GetItem("ToolMianMo");
        item.SetActive(false);
        item = kitBench.GetItem("ToolMianMo2");
        item.SetActive(true);
        kitBench.JumpItem(item, 0.25f);
        GamePageManager.PlayParticle(EGameParticle.TOGETHER, item.transform.position);
    }

    public void OnHoverMianMoStart()
    {
        if (hoverMianMoDone) return;
        uiController.ToggleBench(false);
    }
    public void OnHoverMianMoEnd()
    {
        if (hoverMianMoDone) return;
        uiController.ToggleBench(true);
    }

    /// <summary>
    /// Reverses the mask fade by 0.1 per hover down to 0, then reports ToolMianMo2 once the tool is
    /// home.
    /// </summary>
    public void OnHoverMianMo2(CollisionTriggerTool tool)
    {
        if (spriteMask.color.a > 0.0f)
        {
            Color color = spriteMask.color;
            color.a -= 0.1f;
            if (color.a <= 0.0f)
            {
                color.a = 0.0f;
            }
            spriteMask.color = color;
        }
        if (spriteMask.color.a <= 0.0f)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.drager.OnTweenOverAction -= OnHoverMianMoBack2;
            tool.drager.OnTweenOverAction += OnHoverMianMoBack2;
            tool.drager.BackPosition();
        }
    }
    void OnHoverMianMoBack2(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHoverMianMoBack2;
        uiController.SetToolDone("ToolMianMo2");
    }

    /// <summary>
    /// Does nothing while a piece is held, the same as the MeiMao start and end.
    /// </summary>
    public void OnToolYaTaoJiaStart()
    {
        if (null != tranYaTao) return;
        uiController.ToggleBench(false);
        kitTuoPanYaTao.MoveIn();
    }
    public void OnToolYaTaoJiaEnd()
    {
        if (null != tranYaTao) return;
        uiController.ToggleBench(true);
        kitTuoPanYaTao.MoveOut();
    }
    /// <summary>
    /// Picks up and drops the same way as OnHoverMeiMaoJia, but without the arrow tips, the hold
    /// image or a counter.
    /// </summary>
    public void OnHoverYaTaoJia(CollisionTriggerTool tool)
    {
        if (tool.currentCollider.name == "collider_tuopan")
        {
            OnHoverTuoPanAndYaTaoJia(tool);
            return;
        }
        if (null != tranYaTao) return;

        BlockLayer.Show("BlockLayer2");
        Transform col = tool.currentCollider.transform;
        RectTransform target = tool.drager.dragTarget;
        float dur = 0.4f;
        Sequence seq = DOTween.Sequence();
        if (col.childCount >= 2)
        {
            for (int i = 0; i < col.childCount; ++i)
            {
                seq.Append(target.DOMove(col.GetChild(i).position + tool.drager.orginToTriggerOffset, dur));
            }
        }
        seq.Play().OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("effect/scale", 1.0f, 0.0f);
            tranYaTao = col.parent;
            SpriteRenderer render = tranYaTao.GetComponent<SpriteRenderer>();
            render.sortingLayerName = "UI";
            render.sortingOrder += 101;
            tranYaTao.SetParent(target);
            col.gameObject.SetActive(false);
            tranYaTao.position = tool.drager.triggerPos.position;
            tool.drager.releaseAutoBack = false;
            BlockLayer.Remove();
        });
    }
    /// <summary>
    /// Unlike the MeiMao tool, the first drop already locks this tool and reports ToolYaTaoJia once
    /// it is home.
    /// </summary>
    public void OnHoverTuoPanAndYaTaoJia(CollisionTriggerTool tool)
    {
        if (null == tranYaTao) return;

        tool.drager.releaseAutoBack = true;
        Transform tao = tranYaTao;
        tranYaTao = null;
        Collider2D col = tool.currentCollider;
        RectTransform target = tool.drager.dragTarget;
        Vector3 endPos = col.transform.position;
        float randomX = -2.0f + Random.Range(0.0f, 4.0f);
        float randomY = -0.1f + Random.Range(0.0f, 0.2f);
        endPos += new Vector3(randomX, randomY, 0f);
        tao.SetParent(kitTuoPanYaTao.transform);
        SpriteRenderer render = tao.GetComponent<SpriteRenderer>();
        render.sortingOrder -= 101;
        float dur = 0.5f;
        tao.DOMoveX(endPos.x, dur);
        tao.DOMoveY(endPos.y, dur).OnComplete(() =>
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.drager.SetDefalutCachePosition();
            tool.drager.OnTweenOverAction -= OnHoverYaTaoJiaBack;
            tool.drager.OnTweenOverAction += OnHoverYaTaoJiaBack;
            tool.drager.BackPosition();
        });
    }
    void OnHoverYaTaoJiaBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHoverYaTaoJiaBack;
        uiController.SetToolDone("ToolYaTaoJia");
    }

    /// <summary>
    /// Fades spriteQueBan out by 0.1 per hover; when alpha reaches 0, a particle plays at its
    /// position and ToolSanFen is reported after the tool returns.
    /// </summary>
    public void OnHoverQueBan(CollisionTriggerTool tool)
    {
        if (spriteQueBan.color.a > 0.0f)
        {
            Color color = spriteQueBan.color;
            color.a -= 0.1f;
            if (color.a <= 0.0f)
            {
                color.a = 0.0f;
            }
            spriteQueBan.color = color;
        }
        if (spriteQueBan.color.a <= 0.0f)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.drager.OnTweenOverAction -= OnHoverQueBanBack;
            tool.drager.OnTweenOverAction += OnHoverQueBanBack;
            tool.drager.BackPosition();
            GamePageManager.PlayParticle(EGameParticle.TOGETHER, spriteQueBan.transform.position);
        }
    }
    void OnHoverQueBanBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHoverQueBanBack;
        uiController.SetToolDone("ToolSanFen");
    }

    /// <summary>
    /// The tool is locked while it traces the collider's child points and unlocked before
    /// BackPosition; the popup opens only after the return tween ends.
    /// </summary>
    public void OnHoverEyeShadow(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.enabled = false;
        tool.SetDragEnable(false);
        Transform col = tool.currentCollider.transform ;
        RectTransform target = tool.drager.dragTarget;
        float dur = 0.4f;
        Sequence seq = DOTween.Sequence();
        if (col.childCount >= 2)
        {
            for (int i = 0; i < col.childCount; ++i)
            {
                seq.Append(target.DOMove(col.GetChild(i).position + tool.drager.orginToTriggerOffset, dur));
            }
        }
        seq.Play().OnComplete(() =>
        {
            tool.SetDragEnable(true);
            tool.enabled = true;
            tool.drager.OnTweenOverAction -= OnHoverEyeShadowBack;
            tool.drager.OnTweenOverAction += OnHoverEyeShadowBack;
            tool.drager.BackPosition();
            BlockLayer.Remove();
        });
    }
    void OnHoverEyeShadowBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHoverEyeShadowBack;
        OnShowEyeShadowPopup();
    }

    void OnShowEyeShadowPopup()
    {
		AudioManager.Instance.PlaySoundEffect("lv3/9", 1.0f, 0.0f);
        BasePopUp.Show<EyeShadowPopupController>("EyeShadowPopup", layerEyeShadow);
    }

    public void UpdateEyeShadow()
    {
        StartCoroutine(OnUpdateEyeShadow());
    }

    /// <summary>
    /// Waiting 0 seconds still yields, so the rebuild runs on a later frame rather than inside the
    /// call.
    /// </summary>
    IEnumerator OnUpdateEyeShadow()
    {
        yield return new WaitForSeconds(0.0f);

        uiController.SetToolDone("ToolYanYing");
        // The old layers are destroyed first so that repeated calls don't stack copies.
        if (null != layerLipstickL)
        {
            DestroyImmediate(layerLipstickL);
        }
        if (null != layerLipstickR)
        {
            DestroyImmediate(layerLipstickR);
        }
        // The left layer is the stored object itself. The right layer is cloned from it under the
        // same key, and both registry entries are then removed.
        layerLipstickL = GameData.Instance.GetObject(ModelInfo.CLONE_LAYER_LIPSTICK);
        GameData.Instance.RemoveObject(ModelInfo.CLONE_LAYER_LIPSTICK, false);
        layerLipstickR = GameData.Instance.CloneObject(layerLipstickL, ModelInfo.CLONE_LAYER_LIPSTICK, false);
        GameData.Instance.RemoveObject(ModelInfo.CLONE_LAYER_LIPSTICK, false);
        // Each layer is placed only if it exists. The left layer's negative x scale mirrors the
        // right one, and their positions lie about 0.77 on either side of the centre.
        if (null != layerLipstickL)
        {
            Transform lipstick = layerLipstickL.transform;
            lipstick.SetParent(layerEyeShadow);
            lipstick.localPosition = new Vector3(-0.779f, -0.194f, 0.0f);
            lipstick.localScale = new Vector3(-0.3028f, 0.3019f, 1.0f);
            GamePageManager.PlayParticle(EGameParticle.TOGETHER, lipstick.position);
        }
        if (null != layerLipstickR)
        {
            Transform lipstick = layerLipstickR.transform;
            lipstick.SetParent(layerEyeShadow);
            lipstick.localPosition = new Vector3(0.762f, -0.181f, 0.0f);
            lipstick.localScale = new Vector3(0.3028f, 0.3019f, 1.0f);
            GamePageManager.PlayParticle(EGameParticle.TOGETHER, lipstick.position, null, true);
        }
    }
}
