// FoodViewSubGuoZhi: the juice popup of level 2; the fruits are tapped in turn, drop into the cup and fill it.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public class FoodViewSubGuoZhi : BasePopUp {
    [Space]
    public Transform cup;
    /// <summary>
    /// The juice in the cup (a filled Image), filled a share per fruit.
    /// </summary>
    public Image juice;
    /// <summary>
    /// The fruits, in order; only the next one answers a tap.
    /// </summary>
    public UITouch[] fruits = new UITouch[0];
    private int next;

    protected override void OnStart() {
        base.OnStart();
        if (juice) juice.fillAmount = 0f;
        for (int i = 0; i < fruits.Length; i++) {
            UITouch fruit = fruits[i];
            fruit.onTouchClick.AddListener(() => OnClickFruit(fruit));
            fruit.SetTouchEnable(i == 0);
        }
    }

    private void OnClickFruit(UITouch fruit) {
        if (next >= fruits.Length || fruits[next] != fruit) return;
        fruit.SetTouchEnable(false);
        AudioManager.Instance.PlaySoundEffect(GameSound.COMMON.TOOLIN);
        next++;
        bool last = next == fruits.Length;
        if (!last) fruits[next].SetTouchEnable(true);
        float fill = (float)next / fruits.Length;
        fruit.transform.DOMove(cup.position, 0.3f).OnComplete(() => {
            fruit.gameObject.SetActive(false);
            if (juice) juice.DOFillAmount(fill, 0.3f);
            if (last) Invoke("Close", 0.8f);
        });
    }

    /// <summary>
    /// A full cup hands the level on (FoodViewController.ZuoGuoZhiFinish, behind a fade).
    /// </summary>
    protected override void OnClose() {
        base.OnClose();
        if (next == fruits.Length && FoodManager.Instance) {
            FoodManager.Instance.viewController.ChangeState(FoodViewController.EFoodViewState.EZuoGuoZhiDone);
        }
    }
}
