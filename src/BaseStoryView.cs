/*
 * Drives a story screen as a fixed chain of steps, FIRST through LAST, each run as a coroutine on
 * this component. SwitchAnim reads the shared nextStep and dispatches to one step. Each step's
 * start coroutine calls its Finish method, which advances nextStep and runs the finish coroutine,
 * and that coroutine starts the next step, until OnFinishStory. Subclasses override the virtual
 * coroutines to add content but must still call the matching FinishAnimX for the chain to move on.
 * ShowQuestion shows a two-answer choice, waits for a tap and reports the chosen index, 1 or 2,
 * through a callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public abstract class BaseStoryView : BaseView {
    [Header("当前步骤")]
    public EStoryStep nextStep;

    [Header("故事背景音乐")]
    public AudioClip first;
    public AudioClip second;
    public AudioClip third;
    public AudioClip fourth;
    public AudioClip last;

    [Space]
    [Header("故事界面背景")]
    public GameObject storyPanel;

    [Space]
    public ActionKit kitTitle;
    public ActionKit kitQA;
    public ActionKit kitQB;
    public ActionKit kitHandTips;

    protected string text;
    protected string effect;
    protected float duration;

    /// <summary>
    /// choice is false while a question waits for a tap and becomes true once an answer is taken.
    /// choiceIndex is 1 for answer A and 2 for answer B, and it is reset to 0 when ShowQuestion
    /// ends.
    /// </summary>
    private bool choice;
    private int choiceIndex;

    /// <summary>
    /// World-space offset from kitQA's position where the hand tip is placed, here 1.5 units to the
    /// right at the same height.
    /// </summary>
    protected Vector2 offsetHandTips = new Vector2(1.5f, 0f);

    public abstract void OnEnter();
    public abstract void OnExit();

    protected virtual void Awake() {
        // When GameKit.isEdior is false the story always starts from FIRST; otherwise the
        // inspector value of nextStep is kept, so a run can begin at a later step.
        if (!GameKit.isEdior) {
            nextStep = EStoryStep.FIRST;
        }
        // The story panel starts hidden.
        if (null != storyPanel) {
            storyPanel.SetActive(false);
        }
    }

    public virtual void Init() {
    }

    /// <summary>
    /// Runs OnPreStartAnim in place before the first step.
    /// </summary>
    protected IEnumerator StartAnim() {
        // Yielding an IEnumerator runs the hook to completion first. SwitchAnim then starts
        // whatever step nextStep holds, which is not only FIRST.
        yield return OnPreStartAnim();
        yield return SwitchAnim();
    }

    protected IEnumerator SwitchAnim() {
        // Steps begin only after the current frame ends, so changes made during this frame are
        // already in place.
        yield return new WaitForEndOfFrame();
        switch (nextStep) {
        // NONE and MAX both go straight to FinishStory; MAX is the value nextStep holds after LAST
        // completes.
        case EStoryStep.NONE:
            FinishStory();
            break;
        case EStoryStep.FIRST:
            StartAnimFirst();
            break;
        case EStoryStep.SECOND:
            StartAnimSecond();
            break;
        case EStoryStep.THIRD:
            StartAnimThird();
            break;
        case EStoryStep.FOURTH:
            StartAnimFourth();
            break;
        case EStoryStep.LAST:
            StartAnimLast();
            break;
        case EStoryStep.MAX:
            FinishStory();
            break;
        }
    }

    public void PlayStoryMusic() {
        AudioClip clip = null;
        switch (nextStep) {
        case EStoryStep.FIRST:
            clip = first;
            break;
        case EStoryStep.SECOND:
            clip = second;
            break;
        case EStoryStep.THIRD:
            clip = third;
            break;
        case EStoryStep.FOURTH:
            clip = fourth;
            break;
        case EStoryStep.LAST:
            clip = last;
            break;
        default:
            break;
        }
        // NONE, MAX or an unassigned clip leave the background music unchanged.
        if (null != clip) {
            AudioManager.Instance.PlayBgMusic(clip, true);
        }
    }

    protected void ScaleHandTips() {
        // Does nothing when no hand tip is assigned; otherwise it shows the tip and starts its
        // repeating scale pulse.
        if (null == kitHandTips) {
            return;
        }
        kitHandTips.SetActive(true);
        kitHandTips.ScaleLoop(1f, 1.5f, 0.5f, 0.8f);
    }

    private void OnClickAnswer(int index, Action<int> callback) {
        // choice is set on the first tap, so a second tap before the next question is ignored.
        if (choice) {
            return;
        }
        // Sets choice and removes both click listeners, which locks both answers.
        SetAnswerAnimable(false, null);
        if (null != kitHandTips) {
            kitHandTips.SetActive(false);
        }
        if (null != kitTitle && kitTitle.gameObject.activeSelf) {
            kitTitle.ScaleOut(0f, null);
        }
        // Highlights the chosen answer, resets the other to white and moves the other out at once;
        // ShowQuestion moves the chosen one out later, after its sound.
        Color32 selected = Singleton<Helper>.GetInstance().HexToColor("FFDB4FFF");
        if (index == 1) {
            kitQA.GetComponent<Image>().color = selected;
            kitQB.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            kitQB.MoveOut(0f, null);
        } else {
            kitQB.GetComponent<Image>().color = selected;
            kitQA.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            kitQA.MoveOut(0f, null);
        }
        choiceIndex = index;
        if (callback != null) {
            // The callback fires at tap time, before ShowQuestion plays the answer's sound.
            callback(choiceIndex);
        }
    }

    private void SetAnswerAnimable(bool enable, Action<int> callback) {
        // choice is the inverse of enable. Enabling opens a question with choice false, and
        // disabling marks it answered with choice true, which releases ShowQuestion's WaitUntil.
        choice = !enable;
        UITouch touchA = kitQA.GetComponent<UITouch>();
        UITouch touchB = kitQB.GetComponent<UITouch>();
        touchA.animable = enable;
        touchB.animable = enable;
        // Old listeners are cleared on every call, so clicks never reach a previous question's
        // callback; new listeners are added only when enabling.
        touchA.onTouchClick.RemoveAllListeners();
        touchB.onTouchClick.RemoveAllListeners();
        if (enable) {
            touchA.onTouchClick.AddListener(() => {
                OnClickAnswer(1, callback);
            });
            touchB.onTouchClick.AddListener(() => {
                OnClickAnswer(2, callback);
            });
        }
    }

    protected IEnumerator ShowQuestion(string textTitle, string textA, string textB, string effectA, string effectB, float durationA, float durationB, Action<int> callback) {
        // Both answers are armed before any animation runs, so a tap during the intro is already
        // accepted.
        SetAnswerAnimable(true, callback);
        LabelKit labelA = kitQA.transform.GetChild(0).GetComponent<LabelKit>();
        LabelKit labelB = kitQB.transform.GetChild(0).GetComponent<LabelKit>();
        labelA.text = textA;
        labelB.text = textB;

        // The title appears only when kitTitle is set and the text is non-empty: it scales in,
        // waits for its own duration, then pulses.
        if (null != kitTitle && !string.IsNullOrEmpty(textTitle)) {
            LabelKit title = kitTitle.GetComponentInChildren<LabelKit>();
            if (null != title) {
                title.text = textTitle;
            }
            kitTitle.ScaleIn(0f, null);
            yield return new WaitForSeconds(kitTitle.duration);
            kitTitle.ScaleLoop(1f, 1.05f, 0.5f, 0.5f);
        }

        kitQA.MoveIn(0f, null);
        yield return new WaitForSeconds(0.25f);
        kitQB.MoveIn(0f, null);
        yield return new WaitForSeconds(0.25f);

        // The two staggered moves take 0.5 s, so this waits out the rest of kitQA's animation.
        // With a duration of 1.2 the wait is 0.7 s; at 0.5 or less no wait is added.
        float rest = kitQA.duration - 0.5f;
        if (rest > 0f) {
            yield return new WaitForSeconds(rest);
        }

        if (null != kitHandTips) {
            Vector3 position = kitQA.transform.position;
            position.x += offsetHandTips.x;
            position.y += offsetHandTips.y;
            kitHandTips.transform.position = position;
            ScaleHandTips();
        }

        // Blocks until OnClickAnswer sets choice; there is no timeout.
        yield return new WaitUntil(() => choice);
        yield return new WaitForSeconds(0.1f);

        // Any index other than 1 is handled as answer B.
        if (choiceIndex == 1) {
            AudioManager.Instance.PlaySoundEffect(effectA, 1f, 0f);
            yield return new WaitForSeconds(durationA);
            kitQA.MoveOut(0f, null);
        } else {
            AudioManager.Instance.PlaySoundEffect(effectB, 1f, 0f);
            yield return new WaitForSeconds(durationB);
            kitQB.MoveOut(0f, null);
        }

        // Resets choiceIndex and both colors, so the next question starts with white buttons and
        // no choice.
        choiceIndex = 0;
        kitQA.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        kitQB.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// The default pre-step hook does nothing; override it to run setup before the first dispatched
    /// step.
    /// </summary>
    protected virtual IEnumerator OnPreStartAnim() {
        yield return new WaitForSeconds(0f);
    }

    private void StartAnimFirst() {
        StartCoroutine(OnStartAnimFirst());
    }
    /// <summary>
    /// The base step start only logs. An override must call FinishAnimFirst, and likewise for every
    /// later step, or the chain stops at that step.
    /// </summary>
    protected virtual IEnumerator OnStartAnimFirst() {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimFirst();
    }
    /// <summary>
    /// nextStep is advanced before the finish coroutine starts, so that coroutine sees the
    /// following step and nextStep - 1 names the step just done.
    /// </summary>
    protected void FinishAnimFirst() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.SECOND;
        StartCoroutine(OnFinishAnimFirst());
    }
    /// <summary>
    /// The base finish goes straight to the next step; an override that leaves out StartAnimSecond
    /// ends the chain here.
    /// </summary>
    protected virtual IEnumerator OnFinishAnimFirst() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        StartAnimSecond();
    }

    private void StartAnimSecond() {
        StartCoroutine(OnStartAnimSecond());
    }
    protected virtual IEnumerator OnStartAnimSecond() {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimSecond();
    }
    protected void FinishAnimSecond() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.THIRD;
        StartCoroutine(OnFinishAnimSecond());
    }
    protected virtual IEnumerator OnFinishAnimSecond() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        StartAnimThird();
    }

    private void StartAnimThird() {
        StartCoroutine(OnStartAnimThird());
    }
    protected virtual IEnumerator OnStartAnimThird() {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimThird();
    }
    protected void FinishAnimThird() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.FOURTH;
        StartCoroutine(OnFinishAnimThird());
    }
    protected virtual IEnumerator OnFinishAnimThird() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        StartAnimFourth();
    }

    private void StartAnimFourth() {
        StartCoroutine(OnStartAnimFourth());
    }
    protected virtual IEnumerator OnStartAnimFourth() {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimFourth();
    }
    protected void FinishAnimFourth() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.LAST;
        StartCoroutine(OnFinishAnimFourth());
    }
    protected virtual IEnumerator OnFinishAnimFourth() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        StartAnimLast();
    }

    private void StartAnimLast() {
        StartCoroutine(OnStartAnimLast());
    }
    protected virtual IEnumerator OnStartAnimLast() {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimLast();
    }
    protected void FinishAnimLast() {
        Debug.Log("FINISH: " + nextStep);
        // MAX marks the whole story as done, and a later SwitchAnim with this value goes straight
        // to FinishStory.
        nextStep = EStoryStep.MAX;
        StartCoroutine(OnFinishAnimLast());
    }
    protected virtual IEnumerator OnFinishAnimLast() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        FinishStory();
    }

    /// <summary>
    /// Last stop of the chain, reached after LAST or when SwitchAnim sees NONE or MAX.
    /// </summary>
    protected void FinishStory() {
        Debug.Log("NEXT START STEP: " + nextStep);
        StartCoroutine(OnFinishStory());
    }
    protected virtual IEnumerator OnFinishStory() {
        Debug.Log("ON FINISH STORY : nextStep = [" + nextStep + "]");
        yield return new WaitForSeconds(0f);
    }

    [Serializable]
    public enum EStoryStep {
        NONE = 0,
        FIRST = 1,
        SECOND = 2,
        THIRD = 3,
        FOURTH = 4,
        LAST = 5,
        MAX = 6,
    }
}
