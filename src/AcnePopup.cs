/*
 * Runs a tap-to-squeeze popup. ShowUI hooks a tap on the glass and starts a hand hint.
 * DoHandAnimate plays that hint and restarts itself every five seconds until the shared done flag
 * is set. The tap handler stops the hint, plays the squeeze animation and runs OnAcneHandle, which
 * closes the popup. OnClose passes the trigger, and whether the tap happened, to OnCloseCallback
 * subscribers.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using GalneTor;

public class AcnePopup : BasePopUp
{
    [Space]
    public Transform glass;
    public Transform hand;
    public Transform acne;
    public Animator animAcne;

    [Space]
    public ActionKit kitClose;
    [HideInInspector]
    public CollisionTriggerTool trigger;
    /// <summary>
    /// Set once the glass is tapped; it stops further hint loops and is passed to OnCloseCallback.
    /// </summary>
    private bool done = false;
    private Sequence seq;

    public event Action<CollisionTriggerTool, bool> OnCloseCallback;

    protected override void OnStart()
    {
        base.OnStart();
        StartCoroutine(ShowUI());
    }

    protected override void OnClose()
    {
        base.OnClose();
        StopHandAnimate();
        if (OnCloseCallback != null)
        {
            OnCloseCallback(trigger, done);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    IEnumerator ShowUI()
    {
        if (scaleCenter)
        {
            acne.position = scaleCenter.position;
        }
        var touch = glass.GetComponent<UITouchScale>();
        if (null != touch)
        {
            touch.onTouchClick.AddListener(() =>
            {
                // Disabling the touch component means the tap handler fires only once.
                touch.enabled = false;
                done = true;
                StopHandAnimate();
                AudioManager.Instance.PlaySoundEffect("effect/pimple_squezz");
                animAcne.gameObject.SetActive(true);
                StartCoroutine(OnAcneHandle());
            });
        }

        // The first hint plays half a second after the popup opens.
        yield return new WaitForSeconds(0.5f);
        yield return DoHandAnimate();
    }

    IEnumerator DoHandAnimate(float delay = 0)
    {
        if (seq != null)
            seq.Kill();
        if (done)
            yield break;
        // A delay of 0.02 seconds or less, including the default 0, skips the wait.
        if (delay > 0.02f)
            yield return new WaitForSeconds(delay);
        // Checked again because the tap can land during the wait.
        if (done)
            yield break;
        seq = DOTween.Sequence();
        // The four callbacks swap the hand's first and second child to act out a double press:
        // pressed for 0.25 seconds, released for 0.5 seconds, pressed for 0.25 seconds, then
        // released.
        seq.AppendCallback(() =>
        {
            hand.GetChild(0).gameObject.SetActive(false);
            hand.GetChild(1).gameObject.SetActive(true);
        });
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() =>
        {
            hand.GetChild(1).gameObject.SetActive(false);
            hand.GetChild(0).gameObject.SetActive(true);
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            hand.GetChild(0).gameObject.SetActive(false);
            hand.GetChild(1).gameObject.SetActive(true);
        });
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() =>
        {
            hand.GetChild(1).gameObject.SetActive(false);
            hand.GetChild(0).gameObject.SetActive(true);
        });
        yield return seq.Play().WaitForCompletion();
        // After a 5-second pause the hint repeats, so it plays about every 6 seconds until done is
        // set.
        yield return StartCoroutine(DoHandAnimate(5f));
    }

    void StopHandAnimate()
    {
        StopCoroutine(DoHandAnimate());
        if (seq != null)
            seq.Kill();
        // Leaves the hand in its released pose.
        hand.GetChild(1).gameObject.SetActive(false);
        hand.GetChild(0).gameObject.SetActive(true);
    }

    IEnumerator OnAcneHandle()
    {
        // Input stays blocked from here until just before the popup closes, about 1.7 seconds
        // later.
        BlockLayer.Show("BlockLayer2");
        kitClose.ScaleOut();
        yield return new WaitForSeconds(0.5f);
        if (null != trigger && null != trigger.currentCollider)
        {
            string[] strs = { "effect/acne/12", "effect/acne/ouch", "effect/acne/ow" };
            // Range(0, 30) gives 0 to 29, and the modulo maps ten values to each clip; for
            // example, 17 % 3 = 2 picks the third clip.
            var rd = UnityEngine.Random.Range(0, strs.Length * 10);
            rd %= strs.Length;
            AudioManager.Instance.PlaySoundEffect(strs[rd]);
        }
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(0.2f);
        BlockLayer.Remove();
        Close();
    }
}
