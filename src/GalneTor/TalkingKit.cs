/*
 * Shows dialogue and tip panels and drives a Spine character, all from coroutines that a caller
 * runs in sequence. ShowPanel and ShowTips scale a panel in if needed, start an audio effect, and
 * then type text or wait. They then either scale out at once or, when auto-talk is off, show a
 * pulsing next button and wait until OnClickBtnNext sets the shared autoTalkingState flag. The
 * PlayAnimation overloads play a clip once on track 0; one runs a callback on completion, and the
 * other can fall back to the clip named by strAnimHuXi.
 */
using System;
using System.Collections;
using UnityEngine;
using Spine.Unity;
using Spine;

namespace GalneTor
{
    [DisallowMultipleComponent]
    public class TalkingKit : MonoBehaviour
    {
        public ActionKit kitModel;
        public SkeletonAnimation animModel;
        [Space]
        public ActionKit kitPanel;
        public LabelKit kitLabel;
        public ActionKit kitBtnNext;
        public Transform targetPoint;

        string mStrAnimHuXi;
        public string strAnimHuXi
        {
            get { return mStrAnimHuXi; }
            set { mStrAnimHuXi = value; }
        }

        string curEffectPath;
        bool autoTalkingState;

        /// <summary>
        /// Defaults to true, so the next-button wait is skipped unless a subclass turns this off.
        /// </summary>
        bool mIsAutoTalk = true;
        protected bool isAutoTalk
        {
            get { return mIsAutoTalk; }
            set { mIsAutoTalk = value; }
        }

        void Start()
        {

        }

        public IEnumerator ShowPanel(string content, string effect, float duration, bool autoScaleOut = true)
        {
            // Starts false when the panel should close, so the WaitUntil below blocks until
            // OnClickBtnNext; with autoScaleOut off it starts true.
            autoTalkingState = !autoScaleOut;

            if (!isAutoTalk)
                StopBtnNextAnim();

            kitLabel.Clear();
            // A panel shrunk below a quarter of its scale counts as closed and is scaled in again
            // before typing.
            if (!kitPanel.gameObject.activeSelf || kitPanel.transform.localScale.x < 0.25f)
            {
                kitPanel.ScaleIn(0, null);
                //字体淡入需要时间
                yield return new WaitForSeconds(kitPanel.duration + 0.2f);
            }

            curEffectPath = effect;
            if (!string.IsNullOrEmpty(effect))
                AudioManager.Instance.PlayMusic(effect, 1, false, false);

            yield return kitLabel.DOTextYield(content, duration, () => { });

            yield return new WaitForSeconds(0.2f);
            if (autoScaleOut)
            {
                if (!isAutoTalk)
                {
                    StartBtnNextAnim();
                    yield return new WaitUntil(() => { return autoTalkingState; });
                }

                kitPanel.ScaleOut(0, null);
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                yield return 0;
            }
        }

        public IEnumerator ShowTips(ActionKit kitTips, string effect, float duration, bool autoScaleOut = true)
        {
            autoTalkingState = !autoScaleOut;

            // A null kit falls back to the main panel.
            if (null == kitTips)
                kitTips = kitPanel;

            if (!isAutoTalk)
                StopBtnNextAnim();

            if (!kitTips.gameObject.activeSelf || kitTips.transform.localScale.x < 0.25f)
            {
                kitTips.ScaleIn(0, null);
                //字体淡入需要时间
                yield return new WaitForSeconds(kitTips.duration + 0.2f);
            }

            curEffectPath = effect;
            if (!string.IsNullOrEmpty(effect))
                AudioManager.Instance.PlayMusic(effect, 1, false, false);

            // Tips type no text; the panel simply stays for the given duration.
            yield return new WaitForSeconds(duration);

            yield return new WaitForSeconds(0.2f);
            if (autoScaleOut)
            {
                if (!isAutoTalk)
                {
                    StartBtnNextAnim();
                    yield return new WaitUntil(() => { return autoTalkingState; });
                }

                kitTips.ScaleOut(0, null);
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                yield return 0;
            }
        }

        /// <summary>
        /// Opens the panel without the scale-in wait and types over it; the callback runs after
        /// typing ends.
        /// </summary>
        public IEnumerator ShowText(string content, string effect, float duration, Action callback = null)
        {
            if (!kitPanel.gameObject.activeSelf)
            {
                kitPanel.SetActive(true);
            }

            curEffectPath = effect;
            if (!string.IsNullOrEmpty(effect))
                AudioManager.Instance.PlayMusic(effect, 1, false, false);

            yield return kitLabel.DOTextYield(content, duration, () => { });
            if (null != callback) { callback(); }
        }

        void StopBtnNextAnim()
        {
            if (null == kitBtnNext) { return; }

            kitBtnNext.KillAction();
            kitBtnNext.ResetState();
            kitBtnNext.SetActive(false);
        }

        void StartBtnNextAnim()
        {
            if (null == kitBtnNext) { return; }

            kitBtnNext.ResetState();
            kitBtnNext.transform.localScale = Vector3.zero;
            kitBtnNext.ScaleLoop(1.0f, 1.1f, 0.5f, 0.5f);
        }

        public void OnClickBtnNext()
        {
            autoTalkingState = true;
        }

        public void SetAnimation(int trackIndex, string strName, bool loop)
        {
            // Clearing the track first drops any queued entries before the new clip starts.
            animModel.state.ClearTrack(trackIndex);
            animModel.state.SetAnimation(trackIndex, strName, loop);
        }

        public void SetToSetupPose()
        {
            animModel.skeleton.SetToSetupPose();
        }

        // 需要回调
        Action animCallback = null;
        void OnAnimComplete(TrackEntry entry)
        {
            // Unsubscribes itself, so the callback runs for only one completion event and is then
            // cleared.
            animModel.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(OnAnimComplete);
            if (null != animCallback)
            {
                animCallback();
                animCallback = null;
            }
        }

        public void PlayAnimation(string strName, Action callback)
        {
            animModel.state.ClearTrack(0);
            TrackEntry entry = animModel.state.SetAnimation(0, strName, false);

            // Removing before adding keeps the handler subscribed once, however many times this is
            // called.
            animModel.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(OnAnimComplete);
            animModel.state.Complete += new Spine.AnimationState.TrackEntryDelegate(OnAnimComplete);

            animCallback = callback;
        }

        Coroutine animCoroutine;

        public void PlayAnimation(string strName, float delay = 0f, bool toHuxi = true)
        {
            if (null == animModel) { return; }

            // Only the latest request plays; a pending delayed one is stopped.
            if (null != animCoroutine)
                StopCoroutine(animCoroutine);
            animCoroutine = StartCoroutine(StartAnimation(strName, delay, toHuxi));
        }

        bool isToAnimHuXi = false;

        IEnumerator StartAnimation(string strName, float delay = 0f, bool toHuxi = true)
        {
            if (delay > 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }
            // Clears every track, so a clip on track 1 stops too.
            animModel.state.ClearTracks();

            // Read by SetAnimHuxi on the next completion; a new clip played without toHuxi clears
            // any earlier request.
            isToAnimHuXi = toHuxi;

            TrackEntry entry = animModel.state.SetAnimation(0, strName, false);

            animModel.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(SetAnimHuxi);
            animModel.state.Complete += new Spine.AnimationState.TrackEntryDelegate(SetAnimHuxi);

            yield return new WaitForEndOfFrame();
        }

        void SetAnimHuxi(TrackEntry entry)
        {
            // Only a clip played with toHuxi turns to breathing; breathing itself goes on.
            if (!isToAnimHuXi && entry.Animation.Name != strAnimHuXi) return;
            isToAnimHuXi = false;

            // SetAnimHuxi stays subscribed, so the clip on track 1 ends, passes the name check and
            // starts again.
            animModel.state.ClearTracks();
            if (!string.IsNullOrEmpty(strAnimHuXi))
                animModel.state.SetAnimation(1, strAnimHuXi, false);
        }
    }
}
