/*
 * Runs the level's playable view as a state machine over EFoodViewState, with a DragonBones
 * character that idles between one-shot reactions. ChangeState stores the target state and
 * SwitchState starts its step. EKaoMianBao hands control to viewKMB and ESanMingZhi opens a popup.
 * ESanMingZhiDone lets the player drag two cut pieces onto the character, EZuoGuoZhi opens a
 * second popup, and EZuoGuoZhiDone lets the player drag a cup to drink. Each drop runs a DOTween
 * path into the collider while BlockLayer blocks input, and the last drink calls
 * FoodManager.OnViewEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalneTor;
using UnityEngine.UI;
using DragonBones;
using DG.Tweening;

/// <summary>
/// 烤面包
/// </summary>
public class FoodViewController : BaseView
{
    protected FoodManager Manager;
    protected FoodUIController uiController;

    //==================== Public Attributes ==================
    [Space]
    public EFoodViewState state;

    /// <summary>
    /// Loops the idle clip from Start and plays the one-shot clips when a piece or the cup arrives;
    /// OnEventHandle returns it to idle after each.
    /// </summary>
    [Space]
    public UnityArmatureComponent animPlayer;

    /// <summary>
    /// viewKMB runs the first step; viewSMZ and viewGZ hold the popups opened for the later steps.
    /// </summary>
    public FoodViewSubKaoMianBao viewKMB;
    FoodViewSubSanMingZhi viewSMZ;
    FoodViewSubGuoZhi viewGZ;

    //面板
    public GameObject layerPage1;
    public GameObject layerPage2;

    #region ========== 烤面包 ==========
    [Header("烤面包")]
    //骰子，转换
    public UITouch touchDieZi;
    public UITouch touchSwitch;

    //派发骰子
    public UGUIDrag dragMianBao1;
    public UGUIDrag dragMianBao2;

    //动画
    public GalneTor.ActionKit kitPanelDieZi;
    public GalneTor.ActionKit kitMianBaoJi;
    public GalneTor.ActionKit kitPart1;
    public GalneTor.ActionKit kitPart2;
    public GalneTor.ActionKit kitPart3;

    [Space]
    public GalneTor.ActionKit kitMianBao1;
    public GalneTor.ActionKit kitMianBao2;

    public UGUIDrag dragMianBaoOK1;
    public UGUIDrag dragMianBaoOK2;

    public UGUIDrag dragMianBaoCut1;
    public UGUIDrag dragMianBaoCut2;


    [Space]
    public GameObject tipsKai;
    public GameObject tipsGuan;
    #endregion
    #region ========== 做果汁 ==========
    [Space]
    public UITouch touchZuoGuoZhi;
    public Image imgGuoZhi;
    public Transform tranColliderToast;
    public Transform tranColliderCup;

    public UGUIDrag dragCupGuoZhi;
    #endregion
    //==================== Private Attributes ==================
    int countToastCut = 0;

    /// <summary>
    /// Animation names passed to animPlayer: strHuXi loops as the idle (play count 0), and the
    /// other two play once when a piece or the cup reaches the character.
    /// </summary>
    string strHuXi = "1";
    string strSanMingZhi = "sandwich";
    string strGuoZhi = "juice";
    /// <summary>
    /// ENone stands for keeping the current state in ChangeState, and SwitchState runs it like
    /// EKaoMianBao.
    /// </summary>
    public enum EFoodViewState
    {
        ENone,

        EKaoMianBao,
        ESanMingZhi,
        ESanMingZhiDone,
        EZuoGuoZhi,
        EZuoGuoZhiDone,
    }
    //==================== Unity 3D Function ==================

    void Start()
    {
        Manager = FoodManager.Instance;
        uiController = Manager.uiController;

        animPlayer.AddEventListener(EventObject.COMPLETE, OnEventHandle);
        animPlayer.animation.Play(strHuXi, 0);

        // Drags and touches for later steps start disabled; touchZuoGuoZhi and dragCupGuoZhi are
        // turned on by ZuoGuoZhiStart and ZuoGuoZhiFinish.
        dragMianBao1.SetTouchEnable(false);
        dragMianBao2.SetTouchEnable(false);
        touchSwitch.SetTouchEnable(false);

        touchZuoGuoZhi.SetTouchEnable(false);
        dragCupGuoZhi.SetTouchEnable(false);

        // When GameKit.isEdior is false, Start resets the state to EKaoMianBao; otherwise the
        // Inspector value is kept, so OnEnter can open a later step directly.
        if (!GameKit.isEdior)
        {
            state = EFoodViewState.EKaoMianBao;
        }
    }

    #region ==================== EventHandle ====================

    public void OnEnter()
    {
        ChangeState(state, false);
    }

    public void OnExit()
    {

    }


    /// <summary>
    /// Example: ChangeState(EFoodViewState.EZuoGuoZhi) stores the state, fades to white and runs
    /// SwitchState in the fade callback; ChangeState() with no arguments reruns the current state
    /// behind a fade.
    /// </summary>
    public void ChangeState(EFoodViewState toState = EFoodViewState.ENone, bool fade = true)
    {
        if (toState != EFoodViewState.ENone)
        {
            state = toState;
        }

        if (fade)
        {
            BlockLayer.TransitionFade(Color.white, SwitchState);
        }
        else
        {
            SwitchState();
        }
    }


    void SwitchState()
    {
        switch (state)
        {
            case EFoodViewState.ENone:
            case EFoodViewState.EKaoMianBao:
                layerPage1.SetActive(true);
                InitKaoMianBao();
                break;

            case EFoodViewState.ESanMingZhi:
                SanMingZhiStart();
                break;
            case EFoodViewState.ESanMingZhiDone:
                SanMingZhiFinish();
                break;

            case EFoodViewState.EZuoGuoZhi:
                layerPage2.SetActive(true);
                ZuoGuoZhiStart();
                break;
            // Sets both pages itself, so this state also works when entered directly rather than
            // after EZuoGuoZhi.
            case EFoodViewState.EZuoGuoZhiDone:
                layerPage1.SetActive(false);
                layerPage2.SetActive(true);
                ZuoGuoZhiFinish();
                break;
            default:
                break;
        }

    }
    void OnEventHandle(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.COMPLETE:
                // Only a one-shot clip is followed by a return to the idle loop; the idle clip's
                // own completion is ignored.
                if (animPlayer.animation.lastAnimationName != strHuXi)
                {
                    animPlayer.animation.Play(strHuXi, 0);
                }
                break;
            default:
                break;
        }

        Debug.Log("EVENT: " + type);
    }
    #endregion
    #region ========== 烤面包 ==========

    void InitKaoMianBao()
    {
        StartCoroutine(OnInitKaoMianBao());
    }
    /// <summary>
    /// Input stays blocked for the 2 seconds around the intro sound, then the hand tip points 0.3
    /// units right of kitPanelDieZi.
    /// </summary>
    IEnumerator OnInitKaoMianBao()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(1f);

        AudioManager.Instance.PlaySoundEffect("lv2/1");

        yield return new WaitForSeconds(1f);
        uiController.ScaleHandTip(kitPanelDieZi.transform.position + new Vector3(0.3f, 0f, 0f));
        BlockLayer.Remove(0f);
    }


    public void OnClickDieZi()
    {
        uiController.HideHandTip();

        // Disabling touchDieZi first means a second tap cannot enter viewKMB again.
        touchDieZi.SetTouchEnable(false);
        KaoMianBaoStart();
    }

    public void KaoMianBaoStart()
    {
        viewKMB.OnEnter();
    }


    public void KaoMianBaoFinish()
    {
        ChangeState(EFoodViewState.ESanMingZhi, false);
    }


    public void SanMingZhiStart()
    {
        viewSMZ = BasePopUp.Show<FoodViewSubSanMingZhi>("SanMingZhiPopup", touchDieZi.transform);
    }

    /// <summary>
    /// Hides the dragMianBao and dragMianBaoOK pieces and shows the two cut pieces, which the
    /// player then drags onto the character.
    /// </summary>
    public void SanMingZhiFinish()
    {
        dragMianBaoOK1.gameObject.SetActive(false);
        dragMianBao1.gameObject.SetActive(false);

        dragMianBaoOK2.gameObject.SetActive(false);
        dragMianBao2.gameObject.SetActive(false);

        dragMianBaoCut1.gameObject.SetActive(true);
        dragMianBaoCut2.gameObject.SetActive(true);
        StartCoroutine(OnSanMingZhiFinish());
    }
    IEnumerator OnSanMingZhiFinish()
    {
        // Pop effect: a cut piece at scale 1 grows to 1.35, holds for 1.45 s and shrinks back over
        // 0.25 s; DOScale ends at exactly 1 whatever the start.
        dragMianBaoCut1.transform.localScale += new Vector3(0.35f, 0.35f, 0f);
        dragMianBaoCut2.transform.localScale += new Vector3(0.35f, 0.35f, 0f);

        yield return new WaitForSeconds(1.45f);
        dragMianBaoCut1.transform.DOScale(Vector3.one, 0.25f);
        dragMianBaoCut2.transform.DOScale(Vector3.one, 0.25f);

        yield return new WaitForSeconds(0.5f);
        yield return OnEatSanMingZhiStart();
    }
    IEnumerator OnEatSanMingZhiStart()
    {
        uiController.ShowHandTip(kitPanelDieZi.transform.position, tranColliderToast.position, 1f, 2);
        yield return new WaitForSeconds(0f);
    }
    public void OnHoverSanMingZhiAndPlayer(CollisionTriggerTool tool)
    {
        // Blocks input and switches the tool off first, so the piece cannot be dragged or trigger
        // again while it is being fed.
        BlockLayer.Show("BlockLayer2");

        //off
        tool.enabled = false;
        tool.SetDragEnable(false);

        //Preview
        RectTransform target = tool.drager.dragTarget;

        //Animation
        Sequence seq = DOTween.Sequence();
        Transform dropCollider = tool.currentCollider.transform;
        // With four or more child markers under the drop collider, the piece follows the first
        // four at 0.4 s each (1.6 s) before the 0.5 s move to the collider plus
        // orginToTriggerOffset; with fewer it makes only the final move.
        if (dropCollider.childCount >= 4)
        {
            seq.Append(target.DOMove(dropCollider.GetChild(0).position, 0.4f));
            seq.Append(target.DOMove(dropCollider.GetChild(1).position, 0.4f));
            seq.Append(target.DOMove(dropCollider.GetChild(2).position, 0.4f));
            seq.Append(target.DOMove(dropCollider.GetChild(3).position, 0.4f));
        }
        seq.Append(target.DOMove(dropCollider.position + tool.drager.orginToTriggerOffset, 0.5f));

        //Events
        seq.AppendCallback(delegate ()
        {
            animPlayer.animation.Play(strSanMingZhi, 1);
        });
        seq.AppendInterval(0.5f);
        seq.Play();
        // After the clip and the 0.5 s pause the images are cycled; only then is input released,
        // the piece hidden and the count advanced.
        seq.OnComplete(delegate ()
        {
            StartCoroutine(OnHandleSanMingZhi(target, delegate ()
            {
                BlockLayer.Remove(0f);

                tool.gameObject.SetActive(false);
                OnHoverSanMingZhiAndPlayerBack();
            }));
        });
    }
    /// <summary>
    /// Shows only the child at index; the default -1 matches no child and so hides all of them.
    /// </summary>
    void ShowItemByIndex(Transform target, int index = -1)
    {
        for (int i = 0; i < target.childCount; i++)
        {
            //展示需要的三明治
            bool visible = i == index;
            target.GetChild(i).gameObject.SetActive(visible);
        }
    }
    IEnumerator OnHandleSanMingZhi(Transform target, System.Action callback = null)
    {
        AudioManager.Instance.PlaySoundEffect("lv2/7");

        Transform images = target.Find("images");
        // Each child of images is shown alone for 0.8 s, then a further 1 s passes: three images
        // take 3.4 s before the callback.
        for (int i = 0; i < images.childCount; i++)
        {
            ShowItemByIndex(images, i);
            yield return new WaitForSeconds(0.8f);
        }

        yield return new WaitForSeconds(1f);
        callback?.Invoke();
    }
    void OnHoverSanMingZhiAndPlayerBack()
    {
        // Two cut pieces must be fed; the first drop shows the hand tip again, and the second
        // moves on to EZuoGuoZhi.
        countToastCut++;
        if (countToastCut == 2)
        {
            StartCoroutine(OnEatSanMingZhiFinish());
        }
        else
        {
            uiController.ShowHandTip(kitPanelDieZi.transform.position, tranColliderToast.position, 1f, 2);
        }
    }
    /// <summary>
    /// viewKMB is exited and, 1 s later, EZuoGuoZhi starts without a fade.
    /// </summary>
    IEnumerator OnEatSanMingZhiFinish()
    {
        yield return new WaitForSeconds(0f);
        viewKMB.OnExit();

        yield return new WaitForSeconds(1f);
        ChangeState(EFoodViewState.EZuoGuoZhi, false);
    }
    #endregion
    #region ========== 做果汁 ==========
    public void ZuoGuoZhiStart()
    {
        StartCoroutine(OnZuoGuoZhiStart());
    }
    /// <summary>
    /// kitPart1 to kitPart3 move in 0.2 s apart; touch is enabled only after kitPart3's duration
    /// plus 0.2 s, so the button cannot be tapped mid-animation.
    /// </summary>
    IEnumerator OnZuoGuoZhiStart()
    {
        kitPart1.MoveIn(0f, null);

        yield return new WaitForSeconds(0.2f);
        kitPart2.MoveIn(0f, null);

        yield return new WaitForSeconds(0.2f);
        kitPart3.MoveIn(0f, null);

        yield return new WaitForSeconds(kitPart3.duration);
        yield return new WaitForSeconds(0.2f);

        touchZuoGuoZhi.SetTouchEnable(true);
        uiController.ScaleHandTip(kitPart1.transform.position);

        AudioManager.Instance.PlaySoundEffect("lv2/9");
    }

    public void OnClickZuoGuoZhi()
    {
        uiController.HideHandTip();

        // Disabled and hidden so the popup can be opened only once.
        touchZuoGuoZhi.SetTouchEnable(false);
        touchZuoGuoZhi.gameObject.SetActive(false);

        viewGZ = BasePopUp.Show<FoodViewSubGuoZhi>("GuoZhiPopup", kitPart1.transform);
    }
    /// <summary>
    /// Same drop path as OnHoverSanMingZhiAndPlayer, but the cup stays active and is sent back to
    /// its start position afterwards.
    /// </summary>
    public void OnHoverGuoZhiAndPlayer(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");

        //off
        tool.enabled = false;
        tool.SetDragEnable(false);

        //Preview
        RectTransform target = tool.drager.dragTarget;

        //Animation
        Sequence seq = DOTween.Sequence();
        Transform dropCollider = tool.currentCollider.transform;
        if (dropCollider.childCount >= 4)
        {
            seq.Append(target.DOMove(dropCollider.GetChild(0).position, 0.4f));
            seq.Append(target.DOMove(dropCollider.GetChild(1).position, 0.4f));
            seq.Append(target.DOMove(dropCollider.GetChild(2).position, 0.4f));
            seq.Append(target.DOMove(dropCollider.GetChild(3).position, 0.4f));
        }
        seq.Append(target.DOMove(dropCollider.position + tool.drager.orginToTriggerOffset, 0.5f));

        //Events
        seq.AppendCallback(delegate ()
        {
            animPlayer.animation.Play(strGuoZhi, 1);
        });
        seq.AppendInterval(0.5f);
        seq.Play();
        seq.OnComplete(delegate ()
        {
            StartCoroutine(OnHandHeGuoZhi(target, delegate ()
            {
                BlockLayer.Remove(0f);

                tool.drager.BackPosition();
                // Removing before adding keeps exactly one subscription if this runs again; the
                // handler then fires when the return tween ends.
                tool.drager.OnTweenOverAction -= OnHoverGuoZhiAndPlayerBack;
                tool.drager.OnTweenOverAction += OnHoverGuoZhiAndPlayerBack;
            }));
        });
    }

    IEnumerator OnHandHeGuoZhi(Transform target, System.Action callback = null)
    {
        yield return new WaitForSeconds(0f);

        // imgGuoZhi's fill drains from its current amount to 0 over the same 3 s that the
        // coroutine waits.
        float duration = 3f;
        AudioManager.Instance.PlaySoundEffect("effect/straw_slurp");
        imgGuoZhi.DOFillAmount(0f, duration);
        yield return new WaitForSeconds(duration);

        callback?.Invoke();
    }
    void OnHoverGuoZhiAndPlayerBack(UGUIDrag drager)
    {
        // Unsubscribes itself so later drag-back tweens do not end the view again.
        drager.OnTweenOverAction -= OnHoverGuoZhiAndPlayerBack;
        StartCoroutine(OnDrinkGuoZhiEnd());
    }
    public void ZuoGuoZhiFinish()
    {
        uiController.HideHandTip();

        touchZuoGuoZhi.SetTouchEnable(false);
        touchZuoGuoZhi.gameObject.SetActive(false);

        imgGuoZhi.gameObject.SetActive(true);

        // The cup becomes draggable before the hint, but OnDrinkGuoZhiStart still blocks input for
        // the first second.
        dragCupGuoZhi.SetTouchEnable(true);

        StartCoroutine(OnDrinkGuoZhiStart());
    }
    IEnumerator OnDrinkGuoZhiStart()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(1f);
        BlockLayer.Remove(0f);
        uiController.ShowHandTip(imgGuoZhi.transform.position, tranColliderCup.position, 1f, 2);
    }
    IEnumerator OnDrinkGuoZhiEnd()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySoundEffect("lv2/8");
        yield return new WaitForSeconds(1.5f);

        BlockLayer.Remove(0f);
        // Last step of the view: FoodManager.OnViewEnd leads on to the level-complete sequence.
        Manager.OnViewEnd();
    }
    #endregion
}
