/*
 * Marks a bench tool as done by attaching a marker child, optionally with a fly-in animation, and
 * makes use of a tool wait on a prerequisite tool being done. SetDone creates the marker. With
 * animation on, the marker stays at scale zero until PlayAnimItemDone runs, or until SetDone runs
 * it itself when doneAnimImmediately is set. The animation is a one-second sequence that flies a
 * copy onto the marker and then invokes the stored callback. CheckPreDoneTool returns whether the
 * prerequisite is done and, if it is not, bounces it as a hint.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor {
    [DisallowMultipleComponent]
    public class BenchTool : MonoBehaviour {
        [Space]
        public BenchTool preDoneTool;
        [SerializeField]
        private GameObject doneItemTemplate;
        [SerializeField]
        private bool doneAnimImmediately;
        [SerializeField]
        private Transform doneAnimStartTarget;
        [SerializeField]
        private bool autoDisable;

        /// <summary>
        /// The marker child; whether it exists and is active decides IsDone.
        /// </summary>
        private Transform itemDone;
        private const string doneName = "[done]";
        private Sequence mActionSeq;
        private Action<BenchTool> mCallback;
        /// <summary>
        /// Set while the prerequisite's hint jump runs, so repeated checks do not stack jumps.
        /// </summary>
        private bool preChecking;

        [HideInInspector]
        public bool doneAdding;

        [SerializeField]
        private Vector2 doneItemOffset = new Vector2(30f, -30f);
        [SerializeField]
        private bool doneItemAnim = true;
        [SerializeField]
        private string tagDoneAnimParent = "Canvas";

        public bool IsDone {
            get {
                bool done = false;
                if (null != itemDone && itemDone.gameObject.activeSelf) {
                    done = true;
                }
                return done;
            }
        }

        /// <summary>
        /// A tool that is already done is left alone, and its previous callback is kept.
        /// </summary>
        public void SetDone(Action<BenchTool> callback = null) {
            if (IsDone) {
                return;
            }
            AddItemDone();
            mCallback = callback;
            // With animation, the marker is hidden at scale zero and the callback waits for the
            // animation to end; without it, the callback runs now.
            if (doneItemAnim) {
                doneAdding = true;
                itemDone.localScale = Vector3.zero;
                if (doneAnimImmediately) {
                    PlayAnimItemDone();
                }
            } else {
                GamePageManager.PlayParticle(EGameParticle.TOGETHER, itemDone.position, null, false);
                if (mCallback != null) {
                    mCallback(this);
                }
            }
            // autoDisable turns off dragging, touch, scale-on-touch and the BaseTool component
            // once the tool is done.
            if (autoDisable) {
                SetTouchEnable(false);
            }
        }

        public void SetTouchEnable(bool enable) {
            UGUIDrag drag = GetComponent<UGUIDrag>();
            if (null != drag) {
                drag.enabled = enable;
            }
            UITouch touch = GetComponent<UITouch>();
            if (null != touch) {
                touch.enabled = enable;
            }
            UITouchScale touchScale = GetComponent<UITouchScale>();
            if (null != touchScale) {
                touchScale.enabled = enable;
            }
            BaseTool tool = GetComponent<BaseTool>();
            if (null != tool) {
                tool.enabled = enable;
            }
        }

        public bool CheckPreDoneTool() {
            // With no prerequisite, or with the debug override set, use is always allowed.
            if (null == preDoneTool || GameKit.DEBUG.NO_PRE_DONE_TOOL) {
                return true;
            }
            if (preDoneTool.IsDone) {
                return true;
            }
            if (!preChecking) {
                preChecking = true;
                Transform target = preDoneTool.transform;
                BlockLayer.Show("BlockLayer2");
                // Two 0.25 s jumps of 30 units in place, 0.5 s in all, with the block layer shown
                // until they end.
                target.DOLocalJump(target.localPosition, 30f, 1, 0.25f, false)
                    .SetLoops(2, LoopType.Restart)
                    .OnComplete(() => {
                        BlockLayer.Remove(0f);
                        preChecking = false;
                    });
            }
            return false;
        }

        private void AddItemDone() {
            if (IsDone) {
                return;
            }
            // The marker is parented to this tool, so it moves with the tool and is destroyed with
            // it.
            itemDone = CreateItemDone();
            itemDone.name = doneName;
            itemDone.gameObject.SetActive(true);
            itemDone.SetParent(transform);
            itemDone.localPosition = Vector3.zero + new Vector3(doneItemOffset.x, doneItemOffset.y, 0f);
            itemDone.localScale = Vector3.one;
            itemDone.localEulerAngles = Vector3.zero;
        }

        private Transform CreateItemDone() {
            GameObject item = null;
            if (null != doneItemTemplate) {
                item = Instantiate<GameObject>(doneItemTemplate);
            } else {
                // Without a template the marker is an empty object, so nothing visible appears.
                item = new GameObject();
            }
            item.SetActive(true);
            return item.transform;
        }

        private void OnAnimItemDone() {
            if (!IsDone || !doneItemAnim || !doneAdding) {
                return;
            }
            doneAdding = false;

            Transform clone = CreateItemDone();
            // The flying copy is parented to the object that carries tagDoneAnimParent, or to this
            // tool when no such object is found.
            GameObject parent = GameObject.FindGameObjectWithTag(tagDoneAnimParent);
            if (null == parent) {
                parent = transform.gameObject;
            }
            clone.SetParent(parent.transform);

            Toggle tog = clone.GetComponent<Toggle>();
            float time = 0.5f;

            clone.position = Vector3.zero;
            // Start point: doneAnimStartTarget if set, otherwise the SidebarData target node,
            // otherwise the world origin.
            if (doneAnimStartTarget) {
                clone.position = doneAnimStartTarget.position;
            } else {
                SidebarData sidebar = GetComponent<SidebarData>();
                if (null != sidebar && null != sidebar.targetNode) {
                    clone.position = sidebar.targetNode.transform.position;
                }
            }
            clone.localScale = Vector3.zero;

            Sequence seq = DOTween.Sequence();
            // If the template carries a Toggle, the copy is switched on and its Image hidden; this
            // also needs an Image on the copy.
            seq.AppendCallback(() => {
                if (null != tog) {
                    tog.isOn = true;
                    clone.GetComponent<Image>().enabled = false;
                }
                BlockLayer.Show("BlockLayer2");
                GamePageManager.PlayParticle(EGameParticle.QUANPING, clone.position, "UI/star_shine", false);
            });
            // First half second: one full turn while growing to 4 times size. Second half: another
            // full turn while moving onto the marker and shrinking back to normal size.
            seq.Append(clone.DORotate(new Vector3(0f, 0f, 360f), time, RotateMode.WorldAxisAdd));
            seq.Join(clone.DOScale(Vector3.one * 4f, time));
            seq.Append(clone.DORotate(new Vector3(0f, 0f, 360f), time, RotateMode.WorldAxisAdd));
            seq.Join(clone.DOMove(itemDone.position, time, false));
            seq.Join(clone.DOScale(Vector3.one, time));
            // On arrival the copy is destroyed, the real marker appears at full scale, input is
            // unblocked and the callback runs.
            seq.OnComplete(() => {
                GamePageManager.PlayParticle(EGameParticle.TOGETHER, itemDone.position, null, false);
                DestroyImmediate(clone.gameObject, false);
                itemDone.localScale = Vector3.one;
                BlockLayer.Remove(0f);
                if (mCallback != null) {
                    mCallback(this);
                }
            });
            seq.Play();
        }

        public void PlayAnimItemDone() {
            OnAnimItemDone();
        }
    }
}
