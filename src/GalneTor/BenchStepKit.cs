/*
 * Base behaviour for panels that enter in two stages: the panel slides in through its ActionKit,
 * then its active children slide in one after another. ItemOffsetInit first pushes each child away
 * by the panel's offsetMove, and StartItemStepIn undoes that same offset, recursing into children
 * that have their own ActionKit. Both passes skip inactive children, so active states should not
 * change between the two passes.
 */
using UnityEngine;
using System.Collections;
using GalneTor;
using System;
using UnityEngine.UI;
using DG.Tweening;

namespace GalneTor 
{
    [RequireComponent(typeof(ActionKit))]
    public class BenchStepKit : MonoBehaviour 
    {
        private RectTransform rtTrans;
        private ActionKit actionKit;

        protected virtual void Awake() 
        {
            rtTrans = GetComponent<RectTransform>();
            actionKit = GetComponent<ActionKit>();
        }

        protected IEnumerator StartStepIn(float delay = 0.0f, Action callback = null)
        {
            gameObject.SetActive(true);
            yield return StartCoroutine(StepIn(delay, callback));
        }

        /// <summary>
        /// Order: offset the children, wait the delay, slide the panel in and wait its duration,
        /// step the children in, wait 0.25 s, then call back. If the ActionKit is already in
        /// MOVEIN, MoveIn does nothing, but the waits still run.
        /// </summary>
        protected IEnumerator StepIn(float delay = 0.0f, Action callback = null)
        {
            ItemOffsetInit(gameObject);

            if(delay > 0) 
            {
                yield return new WaitForSeconds(delay);
            }

            actionKit.MoveIn();
            yield return new WaitForSeconds(actionKit.duration);

            yield return StartCoroutine(StartItemStepIn(gameObject));
            yield return new WaitForSeconds(0.25f);

            if(null != callback) { callback(); }
        }

        //--------------------------------------------------
        // 整个列表的子级都支持步进出现
        protected void ItemOffsetInit(GameObject go) 
        { 
            if(null == go) { return; }

            foreach (Transform child in go.transform){
                if(!child.gameObject.activeSelf) continue;
                RectTransform childRTTrans = child.GetComponent<RectTransform>();
                
                // Under a VerticalLayoutGroup the shift is a 0.1 s tween instead of an instant
                // set.
                VerticalLayoutGroup verticalLayout = go.GetComponent<VerticalLayoutGroup>();
                if( null != verticalLayout ) {
                    childRTTrans.DOAnchorPos( childRTTrans.anchoredPosition + actionKit.offsetMove, 0.1f);
                } else 
                {
                    childRTTrans.anchoredPosition = childRTTrans.anchoredPosition + actionKit.offsetMove;
                }

                ActionKit childActionKit = child.GetComponent<ActionKit>();
                if( null != childActionKit ) {
                    ItemOffsetInit(child.gameObject);
                }
            }
        }

        private IEnumerator StartItemStepIn(GameObject go, float delay = 0.0f)
        {
            if(null == go) { yield return 0; }

            foreach (Transform child in go.transform){
                if(!child.gameObject.activeSelf) continue;
                RectTransform childRTTrans = child.GetComponent<RectTransform>();
                ActionKit childActionKit = child.GetComponent<ActionKit>();
                
                if(null == childActionKit) {
                    // A plain child glides back over 0.25 s with a sound, 0.1 s before the next
                    // one. A child with its own ActionKit snaps back, and its own children step in
                    // before the loop moves on.
                    childRTTrans.DOAnchorPos( childRTTrans.anchoredPosition - actionKit.offsetMove, 0.25f).SetEase(Ease.OutBack);
                    AudioManager.Instance.PlaySoundEffect(GameSound.COMMON.TOOLIN);
                    yield return new WaitForSeconds(0.1f);
                } else {
                    childRTTrans.anchoredPosition = childRTTrans.anchoredPosition - actionKit.offsetMove;
                    yield return StartCoroutine(StartItemStepIn(child.gameObject));
                }
            }

            yield return 0;
        }
    }
}
