/*
 * Runs the toast-making step: the player drags two bread slices into the toaster, presses its
 * switch, then drags the two toasted slices onto a plate. Each drop blocks input while the slice
 * follows a path, and a counter records each finished drop. The switch is enabled only after both
 * slices sit in the toaster, and the finish call runs only after both reach the plate. Start must
 * cache the view and UI controllers before any other method runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalneTor;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 烤面包
/// </summary>
public class FoodViewSubKaoMianBao : MonoBehaviour {

    private FoodViewController view;
    private FoodUIController uiController;
    /// <summary>
    /// Counts slices that finished entering the toaster; only the exact value 2 enables the switch,
    /// and this class never resets the count.
    /// </summary>
    private int countMianBao;
    private int countMianBaoDieZi;

    void Start () {
        view = FoodManager.Instance.viewController;
        uiController = FoodManager.Instance.uiController;
    }

    public void OnEnter()
    {
        // The plate panel moves in at once and the toaster after 0.2s; the bread is draggable only
        // once the toaster has finished arriving.
        view.kitPanelDieZi.MoveIn(0);

        view.kitMianBaoJi.MoveIn(0.2f, ()=> {
            view.dragMianBao1.SetTouchEnable(true);
            view.dragMianBao2.SetTouchEnable(true);
            uiController.ShowHandTip(view.dragMianBao1.transform.position, view.dragMianBaoOK1.transform.position + Vector3.up * 0.5f, 1);
            AudioManager.Instance.PlaySoundEffect("lv2/2");
        });
    }

    public void OnExit()
    {
        view.kitPanelDieZi.transform.DOMoveX(-10, 1);
        view.kitMianBaoJi.MoveOut(0, delegate () {
        });
    }

    /// <summary>
    /// 拖到面包机
    /// </summary>
    public void OnHoverMianBaoJi(CollisionTriggerTool tool)
    {
        // Blocks all input until the path animation completes; the OnComplete callback removes it.
        BlockLayer.Show("BlockLayer2");
        uiController.HideHandTip();

        // Disables the trigger and hides it so the same slice cannot drop twice; the moving object
        // is drager.dragTarget.
        tool.enabled = false;
        tool.SetDragEnable(false);
        tool.gameObject.SetActive(false);

        Sequence seq = DOTween.Sequence();
        Transform dest = tool.currentCollider.transform;
        // The slice follows the collider's first four children at 0.4s each, 1.6s in total; with
        // fewer than four children the sequence is empty and completes right away.
        if (dest.childCount >= 4)
        {
            seq.Append(tool.drager.dragTarget.DOMove(dest.GetChild(0).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(dest.GetChild(1).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(dest.GetChild(2).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(dest.GetChild(3).position, 0.4f));
        }
        seq.Play().OnComplete(() => {
            BlockLayer.Remove();
            // A tool named "toast1" fills the first toaster slot, and any other name fills the
            // second.
            if (tool.name == "toast1")
            {
                view.kitMianBao1.SetActive(true);
                view.kitMianBao1.MoveIn(0, OnHoverMianBaoJiBack);
            }
            else
            {
                view.kitMianBao2.SetActive(true);
                view.kitMianBao2.MoveIn(0, OnHoverMianBaoJiBack);
            }
        });
    }
    void OnHoverMianBaoJiBack()
    {
        countMianBao++;
        if (countMianBao == 2)
        {
            view.touchSwitch.SetTouchEnable(true);
            ActionKit.RunDelay(() => {
                // The hand tip appears 0.5s after the switch becomes clickable.
                uiController.ScaleHandTip(view.touchSwitch.transform.position + new Vector3(0.25f, -0.25f));
            }, 0.5f);
        }
    }

    public void OnClickBtnSwitch()
    {
        uiController.HideHandTip();
        StartCoroutine(OnStartKaoMianBao());
        AudioManager.Instance.PlaySoundEffect("effect/bell");
    }

    /// <summary>
    /// Timeline: wait 0.2s, then turn the switch to 90° over 0.2s, then return it over 5s while the
    /// slices toast.
    /// </summary>
    IEnumerator OnStartKaoMianBao()
    {
        view.touchSwitch.SetTouchEnable(false);

        yield return new WaitForSeconds(0.2f);

        float time = 5;

        Transform btn = view.touchSwitch.transform;
        yield return btn.DOLocalRotate(new Vector3(0, 0, 90), 0.2f).WaitForCompletion();

        // The toasted image fades in over time - 0.2 = 4.8s, then the raw slice fades out over
        // 0.2s, ending at 5s, when the switch is back.
        view.dragMianBaoOK1.GetComponent<Image>().DOFade(1, time - 0.2f).OnComplete(() => {
            view.kitMianBao1.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() => {
                view.kitMianBao1.SetActive(false);
            });
        });
        view.dragMianBaoOK2.GetComponent<Image>().DOFade(1, time - 0.2f).OnComplete(() => {
            view.kitMianBao2.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() => {
                view.kitMianBao2.SetActive(false);
            });
        });

        // The pop-up stage starts when the switch has fully returned.
        yield return btn.DOLocalRotate(Vector3.zero, time).OnComplete(()=> {
            StartCoroutine(OnMianBaoKaoShu());
        }).WaitForCompletion();
    }

    IEnumerator OnMianBaoKaoShu()
    {
        view.tipsGuan.SetActive(true);
        view.tipsKai.SetActive(false);
        // Lifts both toasted slices 50 local units to show them popping up before they become
        // draggable.
        view.dragMianBaoOK1.transform.localPosition += new Vector3(0, 50, 0);
        view.dragMianBaoOK2.transform.localPosition += new Vector3(0, 50, 0);

        AudioManager.Instance.PlaySoundEffect("effect/toaster");
        yield return new WaitForSeconds(1);
        GamePageManager.PlayParticle(EGameParticle.TOGETHER, view.dragMianBaoOK1.transform.position + Vector3.up * 0.5f);
        view.dragMianBaoOK1.SetTouchEnable(true);
        view.dragMianBaoOK2.SetTouchEnable(true);
        uiController.ShowHandTip(view.dragMianBaoOK1.transform.position+Vector3.up*0.5f, view.kitPanelDieZi.transform.position, 1);
    }

    /// <summary>
    /// 拖到碟子
    /// </summary>
    public void OnHoverDieZi(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");

        tool.enabled = false;
        tool.SetDragEnable(false);

        Sequence seq = DOTween.Sequence();
        Transform dest = tool.currentCollider.transform;
        // Same four-point drop path as the toaster.
        if (dest.childCount >= 4)
        {
            seq.Append(tool.drager.dragTarget.DOMove(dest.GetChild(0).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(dest.GetChild(1).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(dest.GetChild(2).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(dest.GetChild(3).position, 0.4f));
        }
        seq.Play().OnComplete(() => {
            BlockLayer.Remove();

            float time = 0.2f;
            tool.drager.transform.DORotate(new Vector3(30, -10, 90), time);
            tool.drager.transform.DOScale(new Vector3(0.8f,0.9f,1), time);
            // Tilt, squash and move all take 0.2s; only the move reports completion.
            tool.drager.transform.DOMove(tool.currentCollider.transform.position, time).OnComplete(OnHoverDieZiBack);
        });
    }
    void OnHoverDieZiBack()
    {
        countMianBaoDieZi++;
        // The finish coroutine starts only when the second slice lands.
        if (countMianBaoDieZi == 2)
        {
            StartCoroutine(OnKaoMianBaoFinish());
        }
    }

    IEnumerator OnKaoMianBaoFinish()
    {
        // Waits 0.5s so the last slice is seen at rest before the view closes the step.
        yield return new WaitForSeconds(0.5f);
        view.KaoMianBaoFinish();
    }
}
