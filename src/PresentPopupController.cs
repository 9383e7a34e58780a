/*
 * Runs a pick-one-of-three gift popup. Once OnAnimComplete enables the three box buttons, a click
 * on one box locks all three and lifts that box's first child. It also moves the light and the
 * reward image onto the box and loads a random reward sprite. ShowRewardAnim then reveals the
 * reward and fades the boxes out, waits three seconds, calls OnComplete and, when autoMap is set,
 * loads SceneMap.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class PresentPopupController : BasePopUp
{
    [Space]
    public Image bg;
    public Image title;
    public Image box1;
    public Image box2;
    public Image box3;
    public Image reward;
    public ParticleSystem paticle;
    public Transform itemLight;
    [Serializable]
    public class Data
    {
        public string lv;
        public string id;
        public string img;
    }
    [Header("数据")]
    public TextAsset csv;
    public Data[] datas;
    /// <summary>
    /// Indexed in step with awardsFormat: entry i is the highest icon number for format i, so both
    /// arrays must keep the same length and order.
    /// </summary>
    int[] maxIconCounts = new int[]{5,6};
    string[] awardsFormat = new string[]
    {
        "lv4/decorations/{0}",
        "popup/DesignDress/sticker/{0}"
    };
    public Action OnComplete;
    public bool autoMap = true;


    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        this.GetComponent<Animator>().enabled = true;
    }

    public void OnAnimComplete()
    {
        // Makes the boxes clickable again, undoing the lock that OnClickBox sets.
        box1.GetComponent<Button>().interactable = true;
        box2.GetComponent<Button>().interactable = true;
        box3.GetComponent<Button>().interactable = true;
    }

    public void OnClickBox(Image img)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // All three boxes are locked at once so only one pick is made per opening.
        box1.GetComponent<Button>().interactable = false;
        box2.GetComponent<Button>().interactable = false;
        box3.GetComponent<Button>().interactable = false;
        Transform box = img.transform.GetChild(0);
        box.DOLocalMoveY(50, 0.2f);
        itemLight.gameObject.SetActive(true);
        itemLight.localPosition = img.transform.localPosition;
        reward.rectTransform.anchoredPosition = img.rectTransform.anchoredPosition;
        // Random.Range with ints excludes the upper bound, so awardIndex is 0 or 1 for the two
        // formats.
        int awardIndex = UnityEngine.Random.Range(0, awardsFormat.Length);
        if(awardIndex == awardsFormat.Length)
        {
            awardIndex = awardsFormat.Length - 1;
        }
        string imgFormat = awardsFormat[awardIndex];
        var maxCount = maxIconCounts[awardIndex];
        // The +1 makes maxCount reachable: for awardIndex 1, maxCount is 6 and iconNumber runs
        // from 1 to 6; a roll of 4 gives the path popup/DesignDress/sticker/4.
        int iconNumber = UnityEngine.Random.Range(1, maxCount+1);
        if(iconNumber > maxCount)
        {
            iconNumber = maxCount;
        }
        string resPath = string.Format(imgFormat, iconNumber);
        // Resources.Load returns null when no sprite exists at resPath, which leaves the reward
        // image without a sprite.
        Sprite sp = Resources.Load<Sprite>(resPath);
        reward.sprite = sp;
        reward.SetNativeSize();
        StartCoroutine(ShowRewardAnim());
    }

    IEnumerator ShowRewardAnim()
    {
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        reward.color = Color.white;
        reward.transform.localScale = Vector3.zero;
        reward.transform.DOScale(1, 1f);
        // The rise and the grow run together for 1s. The drop to y -80 starts after a 1.2s delay,
        // and the coroutine resumes only when that drop ends, about 3.2s after the click.
        reward.rectTransform.DOAnchorPos(new Vector2(0, 70), 1f).SetEase(Ease.OutSine);
        yield return reward.rectTransform.DOAnchorPos(new Vector2(0, -80), 1f).SetEase(Ease.InSine).SetDelay(1.2f).WaitForCompletion();
        box1.DOFade(0, 0.3f);
        box2.DOFade(0, 0.3f);
        box3.DOFade(0, 0.3f);
        Image box1Child = box1.transform.GetChild(0).GetComponent<Image>();
        Image box2Child = box2.transform.GetChild(0).GetComponent<Image>();
        Image box3Child = box3.transform.GetChild(0).GetComponent<Image>();
        box1Child.DOFade(0, 0.3f);
        box2Child.DOFade(0, 0.3f);
        box3Child.DOFade(0, 0.3f);
        Image subLight = itemLight.GetChild(0).GetComponent<Image>();
        subLight.DOFade(0, 0.3f);
        paticle.transform.position = reward.transform.position;
        paticle.Play();
        // SetLoops(-1) keeps this 1 to 1.5 pulse running indefinitely while the 3s wait and the
        // callbacks go ahead.
        reward.transform.DOScale(1.5f, 0.75f).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(3f);

        // OnComplete runs before the optional SceneMap load, so a caller can act before the scene
        // switch starts.
        if(OnComplete != null)
        {
            OnComplete();
        }
        if (autoMap)
            Loading.Create("SceneMap", 0);
    }
}
