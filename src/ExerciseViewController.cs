/*
 * Runs the exercise timing game. After the model moves in and a countdown plays, a cue falls
 * toward one of six targets. The player must press the matching bench tool while the cue is inside
 * its good or perfect window. A hit plays the numbered animation and fills the heart bar; a wrong
 * tool or a late or early press plays the fall pose instead. Animation completion events return
 * the player to the idle loop. The drop coroutine, the click handler and the completion callback
 * coordinate through curItem, isPlaying, isGood and isPerfect. After maxCount hits, the view ends
 * through the manager.
 */
using UnityEngine;
using System.Collections;
using GalneTor;
using DragonBones;
using UnityEngine.UI;
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class ExerciseViewController : BaseView
{
    ExerciseManager Manager;
    ExerciseUIController uiController;

    [Space]
    public ActionKit kitModel;
    public UnityArmatureComponent animPlayer;
    public Transform tranTipsPanel;
    public ActionKit kitHeart;
    public Image proHeart;
    public Image imgTips;
    [Space]
    public GameObject layerCounter;
    public RectTransform rtTranCounter;
    [Space]
    public ActionKit kitGood;
    public ActionKit kitPerfect;
    public ActionKit kitOops;
    
    string strHuXi = "hu_xi_dong_hua";
    string strBanDao = "pu_dao";

    /// <summary>
    /// True from an accepted press until the resulting animation completes; it blocks further
    /// presses and holds back the next drop.
    /// </summary>
    bool isPlaying = false;

    /// <summary>
    /// isGood turns on when the cue reaches the good line and isPerfect at the perfect line. Both
    /// are cleared when the drop finishes, or when a numbered animation completes.
    /// </summary>
    bool isGood = false;
    bool isPerfect = false;
    int indexSeleted = 0;
    /// <summary>
    /// indexDrop runs from 1 to 6 and must equal the pressed tool index; it also names the
    /// animation played on a hit.
    /// </summary>
    int indexDrop = 0;

    /// <summary>
    /// maxCount is the number of hits needed (10 in the editor); playedCount counts only successful
    /// presses.
    /// </summary>
    int maxCount = 12;
    int playedCount = 0;

    /// <summary>
    /// curItem is the target for the current cue; it is null between cues, which lets the next drop
    /// start.
    /// </summary>
    Transform curItem;

    /// <summary>
    /// showedTips becomes true on the first correct-tool press; after that, the good window no
    /// longer shows the hand tip.
    /// </summary>
    bool showedTips = false;

    void Start()
    {
        //init
        Manager = ExerciseManager.Instance;
        uiController = Manager.uiController;
        
        // Completion events drive the return to idle and the flag resets in OnEventHandle.
        animPlayer.AddEventListener(EventObject.COMPLETE, OnEventHandle);
        
        // Editor runs need fewer hits to finish.
        if (GameKit.isEdior)
        {
            maxCount = 10;
        }

        Init();
    }

    public void OnEnter()
    {
        kitModel.MoveIn(1f, delegate () {
            uiController.OnShowBenchIn();
            StartCoroutine(OnExerciseStart());
        });
        
    }

    public void OnExit()
    {

    }

    //player

    // Init
    void Init()
    {
        // A play count of 0 loops the idle animation, so it never raises a completion event; poses
        // are played with a count of 1.
        animPlayer.animation.Play(strHuXi, 0);
        imgTips.gameObject.SetActive(false);
        // Index -1 matches no child, so every target starts hidden.
        ShowItemByIndex(tranTipsPanel, -1);
    }

    IEnumerator OnExerciseStart()
    {

        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(1.5f);

        BlockLayer.Remove(0f);

        ShowLayerCounter(true);
    }
    
    void ShowClickTips(float delay = 0f)
    {
        StopCoroutine(OnShowClickTips(delay));
        StartCoroutine(OnShowClickTips(delay));
    }

    IEnumerator OnShowClickTips(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        // The hand tip waits until a cue exists, then points at its target, rotated 160 degrees
        // and placed one unit below it.
        yield return new WaitUntil(() => {
            return null != curItem;
        });

        uiController.itemHandTip.transform.localEulerAngles = new Vector3(0, 0, 160);
        uiController.ScaleHandTip(curItem.transform.position + new Vector3(0, -1, 0));
    }

    IEnumerator OnFinishCounter()
    {
        yield return new WaitForSeconds(0f);

        kitHeart.MoveIn();

        StartCoroutine(DropDownTips());
    }

    void ShowLayerCounter(bool visible)
    {
        layerCounter.SetActive(visible);
        ShowItemByIndex(rtTranCounter, -1);

        if (visible)
        {

            StartCoroutine(OnShowLayerCounter());
        }
    }

    IEnumerator OnShowLayerCounter()
    {
        yield return new WaitForSeconds(1f);
        // Children count down from the last to the first. Each one scales in, plays "counter/"
        // plus its index, stays for 1 second, then hides. With three children, this runs indices
        // 2, 1, 0 for about 3 seconds after the initial 1-second wait.
        for(int i = rtTranCounter.childCount - 1; i >= 0; i--)
        {
            ActionKit kitItem = rtTranCounter.GetChild(i).GetComponent<ActionKit>();
            kitItem.ResetState();
            kitItem.ResetScale();
            kitItem.ScaleIn();

            // The sound name uses the child index, so child i plays counter/i.
            AudioManager.Instance.PlaySoundEffect("counter/" + i);

            yield return new WaitForSeconds(1f);

            kitItem.SetActive(false);
        }

        ShowLayerCounter(false);
        // Yielding the enumerator runs OnFinishCounter inside this coroutine, so the heart and the
        // first drop follow the countdown.
        yield return OnFinishCounter();
    }

    void ShowItemByIndex(Transform layer, int index = -1)
    {
        for (int i = 0; i < layer.childCount; i++)
        {
            bool visible = i == index;
            layer.GetChild(i).gameObject.SetActive(visible);
        }
    }

    private void OnEventHandle(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.COMPLETE:
                // Idle loops never reach here; any other animation ending replays idle, and a pose
                // also resets the timing flags, so a miss leaves the current cue open.
                if (animPlayer.animation.lastAnimationName != strHuXi)
                {
                    isPlaying = false;
                    if (animPlayer.animation.lastAnimationName != strBanDao)
                    {
                        isGood = false;
                        isPerfect = false;
                    }
                    animPlayer.animation.Play(strHuXi, 0);
                }

                break;
            default:
                break;
        }
        Debug.Log("EVENT: " + type);
    }

    //tiao wu

    IEnumerator DropDownTips()
    {

        uiController.HideHandTip();

        // The drop chain stops once the hit target is reached.
        if (playedCount >= maxCount)
        {
            yield break;
        }

        // Each drop waits for the previous cue to clear and for any pose to finish.
        yield return new WaitUntil(() => {
            return curItem == null && isPlaying== false;
        });

        yield return new WaitForSeconds(1f);


        int maxIndex = 6;

        // Integer Random.Range excludes its maximum, so this yields 1 to 6. Child i is shown when
        // i + 1 equals the roll, e.g. a roll of 4 shows child 3.
        indexDrop = UnityEngine.Random.Range(1, maxIndex + 1);
        if (indexDrop > maxIndex) indexDrop = maxIndex;

        //item
        for (int i=0;i< tranTipsPanel.childCount; i++)
        {
            bool visible = i + 1 == indexDrop;
            Transform item = tranTipsPanel.GetChild(i);
            item.gameObject.SetActive(visible);
            if (visible)
            {
                curItem = item;
            }
        }


        //description
        Transform subItem = curItem.GetChild(0);
        //tip
        imgTips.transform.position = curItem.position;
        imgTips.gameObject.SetActive(true);
        subItem.gameObject.SetActive(true);
        imgTips.color = Color.white;
        // The falling marker, the target's first child, starts at the heart's height and moves
        // only vertically.
        Vector3 pos = subItem.position;
        pos.y = kitHeart.transform.position.y;
        subItem.position = pos;

        float speed = 5f;
        float yBottomGood = curItem.position.y + 1.5f;
        float yBottomPerfect = curItem.position.y + 0.5f;
        float duration1 = Mathf.Abs(subItem.position.y - yBottomGood) / speed;
        float duration2 = Mathf.Abs(yBottomPerfect - yBottomGood) / speed;
        float duration3 = Mathf.Abs(yBottomPerfect - curItem.position.y) / speed;

        yield return subItem.DOMoveY(yBottomGood, duration1).SetEase(Ease.Linear).OnComplete(delegate ()
        {

            isGood = true;
            imgTips.color = Color.green;

            // Until the first correct press, each good window also points the hand tip at the
            // target.
            if (!showedTips)
            {
                ShowClickTips();
            }
        }).WaitForCompletion();

        yield return subItem.DOMoveY(yBottomPerfect, duration2).SetEase(Ease.Linear).OnComplete(delegate ()
        {
            isPerfect = true;
            imgTips.color = Color.green;

        }).WaitForCompletion();

        yield return subItem.DOMoveY(curItem.position.y, duration3).SetEase(Ease.Linear).OnComplete(delegate ()
        {
            
        }).WaitForCompletion();

        // Both windows stay open for 0.5 s after the marker lands, then close. The cue stays
        // visible another 0.5 s before it is hidden and curItem cleared.
        yield return new WaitForSeconds(0.5f);

        isPerfect = false;
        isGood = false;
        imgTips.color = Color.white;

        yield return new WaitForSeconds(0.5f);
        imgTips.gameObject.SetActive(false);
        subItem.gameObject.SetActive(false);

        curItem = null;

        // The next drop runs nested in this coroutine and waits for the state this drop just
        // cleared.
        yield return DropDownTips();
    }

    /// <summary>
    /// The tip scales in, waits 1 s, fades out over 1 s, and is then reset, hidden and restored to
    /// opaque white so its next ScaleIn shows; the optional callback runs last.
    /// </summary>
    void ShowKitTips(ActionKit item, Action callback = null)
    {
        item.ScaleIn(0f, () => {
                Image img = item.GetComponent<Image>();
                img.DOFade(0f, 1f).SetDelay(1f).OnComplete(() => {
                        item.ResetState();
                        item.ResetScale();
                        img.color = Color.white;
                        item.SetActive(false);

                        if(callback != null)
                        {
                            callback();
                        }
                    }
                );
            }
        );
    }
    

    public void OnClickBenchTool(int index)
    {
        StopCoroutine(OnShowClickTips(0f));

        uiController.HideHandTip();

        // Presses count only while a cue is present and no earlier press's animation is still
        // running.
        if (null == curItem || isPlaying)
            return;

        // Presses are also ignored while the fall pose is the last animation played.
        if (animPlayer.animation.lastAnimationName == strBanDao)
        {
            return;
        }

        isPlaying = true;

        // A wrong tool leaves isGood and isPerfect as they are, so if the window is still open
        // when the fall completes, the same cue can still be hit.
        if (index != indexDrop)
        {
            AudioManager.Instance.PlaySoundEffect("effect/Ow");
            imgTips.color = Color.red;
            animPlayer.animation.Play(strBanDao, 1);
           
        }
        else
        {
            showedTips = true;

            // Perfect takes precedence, since both flags are set during the perfect window.
            if (isPerfect || isGood)
            {
                if (isPerfect)
                {
                    AudioManager.Instance.PlaySoundEffect("lv1/9");
                    ShowKitTips(kitPerfect);
                }
                else
                {
                    AudioManager.Instance.PlaySoundEffect("lv1/10");
                    ShowKitTips(kitGood);
                }

                //anim
                animPlayer.animation.Play(indexDrop.ToString(), 1);

                OnFinishTiaoWuOnce();

            }
            else
            {
                // The correct tool pressed outside both windows plays the fall pose and the oops
                // tip, and the hit is not counted.
                AudioManager.Instance.PlaySoundEffect("effect/Ow");

                //anim
                animPlayer.animation.Play(strBanDao, 1);
                
                ShowKitTips(kitOops);

                imgTips.color = Color.red;
            }


        }
    }

    void OnFinishTiaoWuOnce()
    {
        // The heart fills as a fraction of the target, e.g. 6 hits out of 12 fill it to 0.5 over
        // 0.1 s.
        playedCount++;

        //audio
        PlayRandomSound();

        //heart
        proHeart.DOFillAmount(playedCount*1f/ maxCount, 0.1f);

        // At the target, the ending starts. The drop chain also stops at its next check, because
        // DropDownTips returns once playedCount reaches maxCount.
        if (playedCount >= maxCount)
        {
            StopCoroutine(DropDownTips());
            StartCoroutine(OnFinishTiaoWu());
        }
    }

    IEnumerator OnFinishTiaoWu()
    {

        // The block layer covers the whole ending: 3 s for the last pose, the heart leaving with a
        // full-screen particle, 2 s, the bench hiding, then 0.5 s before the view ends.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(3f);


        kitHeart.MoveOut();
        GamePageManager.PlayParticle(EGameParticle.QUANPING, Vector3.zero);

        yield return new WaitForSeconds(2f);

        uiController.HideBench();

        yield return new WaitForSeconds(0.5f);

        BlockLayer.Remove(0f);
        Manager.OnViewEnd();
    }

    void PlayRandomSound()
    {
        // Only the eighth hit triggers this, playing one of three voice lines after a 1-second
        // delay.
        if (playedCount == 8)
        {
            ActionKit.RunDelay(delegate () {
                string[] sounds = new string[]
                {
                     "lv5/7", "lv5/8", "lv5/9"
                };
                     
                GamePageManager.gamePageInstance.SetSounds(sounds);
                GamePageManager.gamePageInstance.PlayRandomSound();
            }, 1f);
        }
    }
}
