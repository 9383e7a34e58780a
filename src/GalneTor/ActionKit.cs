/*
 * Drives show and hide tweens for one UI or scene object with DOTween: slide in from an offset,
 * slide out to it, scale in and out, endless pulse or jump loops, and a combined scale-and-move.
 * Awake records the resting position and scale, then parks the object at its offset so MoveIn can
 * slide it home. Each public action first passes SwitchToState, which rejects a repeat of the
 * current state and kills running tweens. It then hands its body to RunAction, which waits out the
 * delay on the shared mActionSeq before starting the real tween. Completion callbacks fire from
 * the tween's OnComplete, or at once when an out action finds the object inactive.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace GalneTor
{
    [DisallowMultipleComponent]
    public class ActionKit : MonoBehaviour
    {
        /// <summary>
        /// Current action, used to reject a repeated call of the same action; NONE is 0 and the
        /// rest follow in order from 1.
        /// </summary>
        public enum ActionState : int
        {
            NONE = 0,

            MOVEIN,
            MOVEOUT,
            MOVETO,

            SCALEIN,
            SCALEOUT,
            SCALELOOP,
            JUMPLOOP,

            SPAWN,
        }

        //----------------------------------------------
        // MoveIn 和 MoveOut 的偏差设置 x,y 使得物体位移
        public bool autoInitOffset = true;

        /// <summary>
        /// Displacement from the resting position that marks the hidden spot; when autoInitOffset
        /// is true, Awake moves the object there at start.
        /// </summary>
        public Vector2 offsetMove = Vector2.zero;
        /// <summary>
        /// Length in seconds of the MoveIn, MoveOut, ScaleIn and ScaleOut tweens; BenchStepKit also
        /// waits this long after calling MoveIn.
        /// </summary>
        public float duration = 0.25f;

        [Space(10)]
        public Ease easeIn = Ease.OutBack;
        public Ease easeOut = Ease.InBack;
        /// <summary>
        /// Sound paths that PlayEffect passes to AudioManager; a null or empty path plays nothing.
        /// </summary>
        [Space(10)]
        public string effectIn = "UI/RopeSwing";
        public string effectOut = "UI/RopeSwing";
        /// <summary>
        /// When true, MoveOut leaves toward the opposite side: with offset (0,-500) the object
        /// exits to original + (0,500).
        /// </summary>
        public bool reverseOut = false;

        /// <summary>
        /// scaleMin has no initializer, so it is 0 unless set in the Inspector; ScaleIn grows from
        /// it to scaleMax, and ScaleOut shrinks back to it.
        /// </summary>
        [Space(10)]
        public float scaleMin;
        public float scaleMax = 1.00f;

        /// <summary>
        /// When true, Awake and ResetScale force a uniform scaleMin instead of the recorded scale.
        /// </summary>
        public bool  autoSetMin = false;
        /// <summary>
        /// Only an animated MoveOut hides the object when it ends; ScaleOut never hides it.
        /// </summary>
        [Space(10)]
        public bool autoHideAfterActionOut = true;

        /// <summary>
        /// Null for non-UI objects; every positional method checks it to choose between
        /// anchoredPosition and localPosition.
        /// </summary>
        private RectTransform rtTrans;
        private ActionState state;
        
        /// <summary>
        /// Resting values captured by InitPosition and InitScale; MoveIn returns to them, and
        /// offsets are measured from them.
        /// </summary>
        [HideInInspector]
        public Vector2 originalAnchoredPosition;
        [HideInInspector]
        public Vector3 originalLocalPosition;
        [HideInInspector]
        public Vector3 originalScale;

        //---------------------------------------------
        private Sequence mActionSeq = null;

        /// <summary>
        /// The sequence is not stored, so KillAction and state changes never cancel this delayed
        /// callback.
        /// </summary>
        public static void RunDelay(TweenCallback callback, float delay = 0.5f)
        {
            Sequence action = DOTween.Sequence();
            action.SetDelay(delay);
            action.OnComplete(callback);
            action.Play();
        }

        private void Awake()
        {
            rtTrans = GetComponent<RectTransform>();
            // Originals are recorded before SetOffset moves the object, so they hold the resting
            // spot and not the offset one.
            InitPosition();
            InitScale();

            if(autoInitOffset) 
            {
                SetOffset(offsetMove);
            }

            if(autoSetMin) 
            {
                transform.localScale = Vector3.one * scaleMin;
            }
        }

        private void Start()
        { 
        }

        public void InitPosition() 
        {
            originalLocalPosition = transform.localPosition;
            rtTrans = GetComponent<RectTransform>();
            if( null != rtTrans ) 
            {
                originalAnchoredPosition = rtTrans.anchoredPosition;
            }
        }

        public void InitScale()
        { 
            originalScale = transform.localScale;
        }

        /// <summary>
        /// Positions relative to the recorded originals, not the current position: calling it twice
        /// with (0,100) leaves the object 100 up, not 200. The stored offset is what MoveOut and
        /// BenchStepKit reuse.
        /// </summary>
        public void SetOffset(Vector2 offset)
        {
            if(rtTrans) 
            {
                rtTrans.anchoredPosition = originalAnchoredPosition + offset;
            } 
            else 
            {
                transform.localPosition = originalLocalPosition + (Vector3)offset;
            }

            offsetMove = offset;
        }

        /// <summary>
        /// Clearing the state lets the same action run again, because SwitchToState rejects a
        /// repeat.
        /// </summary>
        public void ResetState()
        { 
            state = ActionState.NONE;
        }

        public ActionState GetState()
        {
            return state;
        }

        public void ResetPosition() 
        {
            if(rtTrans) 
            {
                rtTrans.anchoredPosition = originalAnchoredPosition;
            } 
            else 
            {
                transform.localPosition = originalLocalPosition;
            }
        }

        public void ResetScale()
        {
            transform.localScale = originalScale;
            if(autoSetMin) 
            {
                transform.localScale = Vector3.one * scaleMin;
            }
        }

        /// <summary>
        /// Assumes the object currently sits at its offset spot: anchored (0,-300) with offset
        /// (0,-500) gives an original of (0,200). It reads rtTrans, so it expects a RectTransform.
        /// </summary>
        public void ReInitOriginalAnchoredPosition()
        {
            originalAnchoredPosition = rtTrans.anchoredPosition - offsetMove;
        }
        
        //------------------------------------------------------------
        //
        // basic function
        //
        public void SetActive(bool active) 
        {
            if(gameObject.activeSelf != active) 
            {
                      gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Does not jump to the offset first; it slides from wherever the object is, normally the
        /// offset spot left by Awake or MoveOut. The sound and the activation also wait for the
        /// delay.
        /// </summary>
        public void MoveIn(float delay=0, Action callback=null) 
        { 
            if (false == SwitchToState(ActionState.MOVEIN))
                return;
            
            RunAction( () => { 
                PlayEffect(true);
                SetActive(true);

                if(rtTrans) 
                {
                    rtTrans.DOAnchorPos( originalAnchoredPosition, duration ).SetEase( easeIn ).OnComplete( () => 
                    {
                        if(null!=callback) callback();
                    });
                } 
                else 
                {
                    transform.DOLocalMove( originalLocalPosition, duration ).SetEase( easeIn ).OnComplete( () => 
                    {
                        if(null!=callback) callback();
                    });
                }
            } , delay);
        }

        /// <summary>
        /// An inactive object is snapped to its exit spot with no sound, and the callback runs at
        /// once. An active one tweens there and is then hidden if autoHideAfterActionOut is set.
        /// </summary>
        public void MoveOut(float delay=0, Action callback=null) 
        { 
            if (false == SwitchToState(ActionState.MOVEOUT))
                return;
            
            RunAction( () => { 
                if(gameObject.activeSelf) 
                {
                    PlayEffect(false);
                }

                Vector2 offset = reverseOut ? (offsetMove*-1) : offsetMove;

                if(rtTrans) 
                {
                    if(gameObject.activeSelf) 
                    {
                        rtTrans.DOAnchorPos( originalAnchoredPosition + offset, duration).SetEase( easeOut ).OnComplete( () => 
                        {
                            if( autoHideAfterActionOut ) 
                                SetActive(false);

                            if(null!=callback) callback();
                        });
                    } 
                    else 
                    {
                        rtTrans.anchoredPosition = originalAnchoredPosition + offset;
                        if(null!=callback) callback();
                    }
                } 
                else 
                {
                    if(gameObject.activeSelf) 
                    {
                        transform.DOLocalMove( originalLocalPosition + (Vector3)offset, duration ).SetEase( easeOut ).OnComplete( () => 
                        {
                            if( autoHideAfterActionOut ) 
                                SetActive(false);

                            if(null!=callback) callback();
                        });
                    } 
                    else 
                    {
                        transform.localPosition = originalLocalPosition + (Vector3)offset;
                        if(null!=callback) callback();
                    }
                }
            } , delay);
        }
        
        //* 缩放 开关
        public void ScaleIn(float delay=0, Action callback=null) 
        {
            if (false == SwitchToState(ActionState.SCALEIN))
                return;

            // The snap to scaleMin happens before the delay, so the object shrinks at once even if
            // it shows up later.
            transform.localScale = Vector3.one * scaleMin;
            
            RunAction( () => { 
                PlayEffect(true);
                SetActive(true);
                transform.DOScale( scaleMax, duration).SetEase( easeIn ).OnComplete( () => 
                {
                    if(null!=callback) callback();
                });
            } , delay);
        }

        public void ScaleOut(float delay=0, Action callback=null) 
        {
            if (false == SwitchToState(ActionState.SCALEOUT))
                return;

            // Snaps to scaleMax before the delay. The out sound plays even when the object is
            // inactive, in which case it just snaps to scaleMin.
            transform.localScale = Vector3.one * scaleMax;

            RunAction( () => { 
                PlayEffect(false);

                if(gameObject.activeSelf) 
                {
                    transform.DOScale( scaleMin, duration).SetEase( easeOut ).OnComplete( () => 
                    {
                        if(null!=callback) callback();
                    });
                } 
                else 
                {
                    transform.localScale = Vector3.one * scaleMin;
                    if(null!=callback) callback();
                }
            } , delay);
        }

        //* 缩放 循环放大缩小
        public void ScaleLoop(float origin=1.0f, float factor=1.1f, float durationIn = 0.5f, float durationOut = 0.5f)
        { 
            if (false == SwitchToState(ActionState.SCALELOOP))
                return;

            // Settles at origin over durationIn, then yoyos endlessly to origin times factor. With
            // the defaults, x and y swing between 1 and 1.1, and z, kept from the current scale,
            // is multiplied by 1.1 as well. It runs until another action or KillAction stops it.
            RunAction( ()=> {
                SetActive(true);
                Vector3 scale = new Vector3(origin, origin, transform.localScale.z);
                transform.DOScale(scale, durationIn).SetEase( easeIn ).OnComplete(()=> {
                transform.DOScale(scale * factor, durationOut).SetLoops(-1, LoopType.Yoyo).SetEase( easeOut );
                });
            }, 0.0f);
        }

        //* 跳跃动画
        public void JumpLoop(float jumpPower=20, float duration=0.5f) 
        {
            if (false == SwitchToState(ActionState.JUMPLOOP))
                return;

            RunAction(()=> { 
                SetActive(true);
                // One jump of jumpPower that lands on the recorded local position, yoyoed forever;
                // the duration parameter hides the field of the same name.
                transform.DOLocalJump(originalLocalPosition, jumpPower, 1, duration).SetLoops(-1, LoopType.Yoyo);
            }, 0.0f);
        }

        //* 缩放 和 位置调整
        public void RunSpawn(float toScale, Vector2 toPosition, float d = 0.5f, bool isLocalMovel = true, Action callback = null) 
        {
            if (false == SwitchToState(ActionState.SPAWN))
                return;
            
            // The state goes straight back to NONE, so unlike the other actions RunSpawn can be
            // called again while it runs; each call still kills the previous tweens.
            state = ActionState.NONE;

            RunAction(()=> {
                SetActive(true);
                // The delay sequence that has just completed is killed and replaced by one holding
                // a scale tween joined with a move tween, so both run together over d seconds.
                mActionSeq.Kill();
                mActionSeq = DOTween.Sequence();
                if(rtTrans)
                {
                    mActionSeq.Append(rtTrans.DOScale( toScale, d));
                    if(isLocalMovel) 
                    {
                        // The Vector2 target widens to a Vector3 with z set to 0.
                        mActionSeq.Join( rtTrans.DOLocalMove(toPosition, d));
                    } 
                    else 
                    {
                        mActionSeq.Join( rtTrans.DOMove(toPosition, d));
                    }
                    mActionSeq.OnComplete(()=> 
                    { 
                        if(null!=callback) callback(); 
                    });
                    mActionSeq.Play();
                } 
                else 
                {
                    mActionSeq.Append(transform.DOScale( toScale, d));
                    if(isLocalMovel) 
                    {
                        // Both branches keep the object's current world z.
                        mActionSeq.Join( transform.DOLocalMove(new Vector3(toPosition.x, toPosition.y, transform.position.z), d));
                    } 
                    else 
                    {
                        mActionSeq.Join( transform.DOMove(new Vector3(toPosition.x, toPosition.y, transform.position.z), d));
                    }
                    mActionSeq.OnComplete(()=>
                    { 
                        if(null!=callback) callback();
                    });
                    mActionSeq.Play();
                }
            }, 0);
        }

        //* helper
        public void RunAction(TweenCallback callback, float delay = 0.0f) 
        {
            // Kills whatever is running first, so one action owns the object at a time. The empty
            // sequence acts as a timer whose OnComplete starts the action body once the delay
            // passes; delays of 0.01 s or less are ignored.
            KillAction();

            mActionSeq = DOTween.Sequence();
            if (delay > 0.01f) {
                mActionSeq.SetDelay(delay);
            }

            mActionSeq.OnComplete(callback);
            mActionSeq.Play();
        }

        public void KillAction() 
        {
            if (null != mActionSeq) 
            {
                mActionSeq.Kill();
            } 

            // Also kills tweens aimed at this component, the GameObject and the transform, which
            // for UI is the same object as rtTrans, so RectTransform tweens stop too. Tweens are
            // killed without completing, so objects stay where they stopped.
            this.DOKill();
            DOTween.Kill(gameObject);
            transform.DOKill();
        }

        private bool SwitchToState(ActionState toState)
        { 
            bool switched = false;
            // A call for the state already held returns false and the action does nothing; for
            // example, a second MoveIn before ResetState or another action is ignored.
            if (state != toState)
            {
                KillAction();
                switched = true;
                state = toState;
            }

            return switched;
        }

        private void PlayEffect(bool actionIn) 
        {
            string soundPath = actionIn ? effectIn : effectOut;
            if(!string.IsNullOrEmpty(soundPath)) 
            {
                AudioManager.Instance.PlaySoundEffect(soundPath);
            }
        }
    }
}
