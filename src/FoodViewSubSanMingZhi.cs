// FoodViewSubSanMingZhi: the sandwich popup of level 2; the parts are tapped in turn and stack on the plate.
using DG.Tweening;
using UnityEngine;
using GalneTor;

public class FoodViewSubSanMingZhi : BasePopUp {
    [Space]
    public Transform plate;
    /// <summary>
    /// The sandwich's parts, bottom to top; only the next one answers a tap.
    /// </summary>
    public UITouch[] parts = new UITouch[0];
    public float partHeight = 0.2f;
    private int next;

    protected override void OnStart() {
        base.OnStart();
        for (int i = 0; i < parts.Length; i++) {
            UITouch part = parts[i];
            part.onTouchClick.AddListener(() => OnClickPart(part));
            part.SetTouchEnable(i == 0);
        }
    }

    private void OnClickPart(UITouch part) {
        if (next >= parts.Length || parts[next] != part) return;
        part.SetTouchEnable(false);
        AudioManager.Instance.PlaySoundEffect(GameSound.COMMON.TOOLIN);
        Vector3 to = plate.position + Vector3.up * partHeight * next;
        next++;
        bool last = next == parts.Length;
        if (!last) parts[next].SetTouchEnable(true);
        part.transform.DOMove(to, 0.3f).OnComplete(() => {
            if (last) Invoke("Close", 0.5f);
        });
    }

    /// <summary>
    /// A finished sandwich hands the level on (FoodViewController.SanMingZhiFinish, behind a fade).
    /// </summary>
    protected override void OnClose() {
        base.OnClose();
        if (next == parts.Length && FoodManager.Instance) {
            FoodManager.Instance.viewController.ChangeState(FoodViewController.EFoodViewState.ESanMingZhiDone);
        }
    }
}
