/*
 * Plays the story-end slides: OnEnter starts a 3-second timer for the skip button and the content
 * chain, where ShowNextContent picks the ShowContent coroutine for indexContent and each one moves
 * its ActionKit in, scales its child kits in turn, plays its sounds and advances the index. After
 * the last kit, or on skip, FinishShowContent tells StoryEndManager the view has ended.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using GalneTor;

public class StoryEndViewController : BaseView
{
    private StoryEndManager Manager;
    private StoryEndUIController uiController;
    [Space]
    public ActionKit[] kitContents;
    public UITouch btnSkip;
    private bool done = false;
    private bool canShowSkip = false;
    private const string FINISHSTORY = "FINISHSTORYEND";
    private int indexContent = 0;

    #region Process

    void Start()
    {
        indexContent = 0;
        Manager = StoryEndManager.Instance;
        uiController = Manager.uiController;
        // Skip is offered when more than 5 map levels are unlocked, or when SharedData holds
        // FINISHSTORYEND as a boxed int equal to 1.
        if (UnlockManager.instance.GetUnlockMapLevel() > 5) //Mo khoá Skip
            canShowSkip = true;
        else
        {
            if (GameData.SharedData.ContainsKey(FINISHSTORY))
            {
                int isFinished = (int)GameData.SharedData[FINISHSTORY];
                canShowSkip = isFinished == 1;
            }
        }
        btnSkip.gameObject.SetActive(false);
    }

    public void OnEnter()
    {
        StartCoroutine(StartShowSkip());
        StartCoroutine(ShowNextContent());
    }

    public void OnExit()
    {
    }

    private IEnumerator StartShowSkip()
    {
        yield return new WaitForSeconds(3);
        ShowSkip();
    }

    private void ShowSkip()
    {
        if (!canShowSkip)
            return;
        btnSkip.gameObject.SetActive(true);
        btnSkip.DOKill();
        // Taps are blocked during the 0.5 s pop-in; afterwards the button pulses between scale 1
        // and 1.2 forever and accepts taps.
        btnSkip.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.transform.DOScale(1, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            btnSkip.transform.DOScale(1.2f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            btnSkip.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
        });
    }

    private IEnumerator ShowNextContent()
    {
        yield return new WaitForSeconds(0f);
        // Only indexes 0 to 2 start a coroutine; any other index starts nothing.
        switch (indexContent)
        {
            case 0:
                StartCoroutine(ShowContent1());
                break;

            case 1:
                StartCoroutine(ShowContent2());
                break;

            case 2:
                StartCoroutine(ShowContent3());
                break;
        }
    }

    private IEnumerator ShowContent1()
    {
        // Time spent here before advancing is the kit's duration plus 6 s.
        var kitItem = kitContents[indexContent];
        yield return new WaitForSeconds(0f);
        kitItem.MoveIn();
        yield return new WaitForSeconds(kitItem.duration);

        AudioManager.Instance.PlaySoundEffect("storyend/1");
        yield return new WaitForSeconds(6f);
        indexContent++;
        // Past the last kit the view ends after 0.5 s; otherwise the next content is started and
        // this coroutine ends.
        if (indexContent >= kitContents.Length)
        {
            yield return new WaitForSeconds(0.5f);
            FinishShowContent();
            yield break;
        }
        // ShowNextContent launches the next slide with StartCoroutine, so this waits about one
        // frame, not for the slide.
        yield return ShowNextContent();
    }

    private IEnumerator ShowContent2()
    {
        var kitItem = kitContents[indexContent];
        yield return new WaitForSeconds(0);
        kitItem.MoveIn();
        yield return new WaitForSeconds(kitItem.duration);

        AudioManager.Instance.PlaySoundEffect("storyend/2");
        yield return new WaitForSeconds(1.5f);
        // Each direct child with an ActionKit scales in and is waited out before the next;
        // children without one are skipped.
        for (int i = 0; i < kitItem.transform.childCount; i++)
        {
            Transform child = kitItem.transform.GetChild(i);
            ActionKit kitSubItem = child.GetComponent<ActionKit>();
            if (null != kitSubItem)
            {
                kitSubItem.ScaleIn();
                yield return new WaitForSeconds(kitSubItem.duration);
            }
        }
        yield return new WaitForSeconds(2);
        indexContent++;
        if (indexContent >= kitContents.Length)
        {
            yield return new WaitForSeconds(0.5f);
            FinishShowContent();
            yield break;
        }
        yield return ShowNextContent();
    }

    /// <summary>
    /// Unlike the other slides this starts moving in at once, and each child gets its own sound
    /// plus a 2 s pause.
    /// </summary>
    private IEnumerator ShowContent3()
    {
        var kitItem = kitContents[indexContent];
        kitItem.MoveIn();
        yield return new WaitForSeconds(kitItem.duration);
        yield return new WaitForSeconds(1);
        for (int i = 0; i < kitItem.transform.childCount; i++)
        {
            Transform child = kitItem.transform.GetChild(i);
            ActionKit kitSubItem = child.GetComponent<ActionKit>();
            if (null != kitSubItem)
            {
                AudioManager.Instance.PlaySoundEffect("storyend/3");
                kitSubItem.ScaleIn();
                yield return new WaitForSeconds(kitSubItem.duration);
                yield return new WaitForSeconds(2);
            }
        }
        AudioManager.Instance.PlaySoundEffect("storyend/4");
        yield return new WaitForSeconds(3);
        indexContent++;
        if (indexContent >= kitContents.Length)
        {
            yield return new WaitForSeconds(0.5f);
            FinishShowContent();
            yield break;
        }
        yield return ShowNextContent();
    }

    /// <summary>
    /// StopAllCoroutines stops the slide chain and the skip timer on this component; DOTween tweens
    /// already running keep going.
    /// </summary>
    public void OnClickSkip()
    {
        btnSkip.SetTouchEnable(false);
        StopAllCoroutines();
        FinishShowContent();
    }

    #endregion Process

    private void FinishShowContent()
    {
        // The done flag makes the manager's OnViewEnd run once even if a skip and the natural end
        // both arrive.
        if (done)
            return;
        done = true;
        Manager.OnViewEnd();
    }
}
