/*
 * Builds a scrollable sidebar of icon buttons inside a ScrollRect and slides it into view. Awake
 * and ReloadSidebar both go through InitContent, which finds or creates the content object and a
 * hidden child that holds a vertical or horizontal layout group matching the scroll axis.
 * ReloadSidebar clears old items and applies spacing and padding. ReloadData then feeds indices to
 * AddItem, which instantiates one item per icon and resizes the holder; the first index with no
 * icon finishes the layout and calls ScanIn. The drag handlers let a quick, short drag count as a
 * tap on the pressed button.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace GalneTor
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ScrollRect))]
    public class SidebarKit : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        private ScrollRect scroll;
        private RectTransform rtContent;
        /// <summary>
        /// Hidden child of the content that holds the items. AddItem sizes it and ScanIn tweens it,
        /// so every item method needs InitLayoutGroup to have run first.
        /// </summary>
        private GameObject layoutGroup;
        private bool dragging;

        /// <summary>
        /// Scroll axis captured at init; OnEndDrag uses it to pick the cross axis and the axis to
        /// turn back on.
        /// </summary>
        private bool isVertical;

        private float dragStartTime;
        /// <summary>
        /// Extra click logic for a non-reset item. Returning true marks the click as handled and
        /// skips the default UpdateIndex and particle effect.
        /// </summary>
        public delegate bool ClickItemHandler(GameObject item, int index);
        ToolIconButton button;

        /// <summary>
        /// Exposes the button that OnBeginDrag records from the pressed object, so any value set
        /// here is replaced on the next drag.
        /// </summary>
        public ToolIconButton selectedButton
        {
            get { return button; }
            set { button = value; }
        }

        private bool inited;

        void Awake()
        {
            InitContent();
        }

        void InitContent()
        {
            // Guard so only the first of Awake and ReloadSidebar does the setup; any later call
            // returns at once.
            if (inited)
                return;
            inited = true;

            scroll = GetComponent<ScrollRect>();
            isVertical = scroll.vertical;
            rtContent = scroll.content;
            // Content comes from the ScrollRect first, then from a child named [CONTENT], and is
            // created only when neither exists. A found or created object is written back to the
            // ScrollRect.
            if (null == rtContent)
            {
                rtContent = transform.Find("[CONTENT]") as RectTransform;
                if (null == rtContent)
                {
                    var content = new GameObject("[CONTENT]");
                    content.transform.SetParent(scroll.transform);
                    content.transform.localScale = Vector3.one;
                    content.transform.localPosition = Vector3.zero;

                    rtContent = content.GetComponent<RectTransform>();
                    // A plain new GameObject carries only a Transform, so the RectTransform is
                    // added here.
                    if (null == rtContent)
                    {
                        rtContent = content.AddComponent<RectTransform>();
                    }
                }
                scroll.content = rtContent;
            }
            else
            {
                ClearContent();
            }

            // Top-centre anchor and pivot for vertical, left-middle for horizontal, so the content
            // grows down or right from the top or left edge of its parent, where anchoredPosition
            // zero places it.
            if (scroll.vertical)
            {
                rtContent.anchorMin = new Vector2(0.5f, 1);
                rtContent.anchorMax = new Vector2(0.5f, 1);
                rtContent.pivot = new Vector2(0.5f, 1);
            }
            else if (scroll.horizontal)
            {
                rtContent.anchorMin = new Vector2(0, 0.5f);
                rtContent.anchorMax = new Vector2(0, 0.5f);
                rtContent.pivot = new Vector2(0, 0.5f);
            }

            rtContent.anchoredPosition = Vector2.zero;

            InitLayoutGroup();
        }

        public void ClearContent()
        {
            if (null != layoutGroup && layoutGroup.transform.childCount > 0)
            {
                // Walks backwards because each removal shifts later children down.
                // DestroyImmediate drops them at once, so the childCount that AddItem reads while
                // sizing counts only the new items.
                for (int i = layoutGroup.transform.childCount - 1; i >= 0; i--)
                {
                    DestroyImmediate(layoutGroup.transform.GetChild(i).gameObject, true);
                }
            }
        }

        void InitLayoutGroup()
        {
            // Holds the layout component chosen from the scroll axis and a ToggleGroup that item
            // Toggles join, so toggles across items act as one group.
            layoutGroup = new GameObject("[LayoutGroup]");
            layoutGroup.transform.SetParent(rtContent.transform);
            layoutGroup.transform.localScale = Vector3.one;
            layoutGroup.transform.localPosition = Vector3.zero;

            if (scroll.vertical)
            {
                layoutGroup.AddComponent<VerticalLayoutGroup>();
            }
            else if (scroll.horizontal)
            {
                layoutGroup.AddComponent<HorizontalLayoutGroup>();
            }
            layoutGroup.AddComponent<ToggleGroup>();
            //隐藏
            layoutGroup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Copies spacing and padding onto whichever layout component matches the axis; the same
        /// itemSpace is used again in AddItem's size arithmetic.
        /// </summary>
        void UpdateLayoutGroup(SidebarData data)
        {
            if (scroll.vertical)
            {
                var layout = layoutGroup.GetComponent<VerticalLayoutGroup>();
                layout.spacing = data.itemSpace;
                layout.padding = data.padding;
            }
            else if (scroll.horizontal)
            {
                var layout = layoutGroup.GetComponent<HorizontalLayoutGroup>();
                layout.spacing = data.itemSpace;
                layout.padding = data.padding;
            }
        }

        /// <summary>
        /// Index TargetNode.INDEX_RESET marks the reset item. Any other index asks the target node
        /// for an icon. A null sprite means the list has ended, and this call then finishes layout
        /// and plays the slide-in instead of adding an item.
        /// </summary>
        void AddItem(SidebarData data, int index, ClickItemHandler clickCallback = null, Action finishCallback = null)
        {
            var targetNode = data.targetNode;
            //取图标
            Sprite sp = null;
            if (index == TargetNode.INDEX_RESET) { sp = data.spriteReset; } else { sp = targetNode.GetIcon(index); }

            if (null != sp)
            {
                //添加子物体
                var item = Transform.Instantiate(data.template);
                item.name = "Item_" + sp.name;

                Image image = item.Find(data.iconName).GetComponent<Image>();
                image.sprite = sp;
                image.SetNativeSize();

                // After this step, image points at the select icon when one was found, so the size
                // limits below apply to that image rather than to the main icon.
                if (!string.IsNullOrEmpty(data.selectIcon) && item.Find(data.selectIcon) != null)
                {
                    image = item.Find(data.selectIcon).GetComponent<Image>();
                    image.sprite = sp;
                    image.SetNativeSize();
                }

                // Both limits set the exact size; a single limit scales the other side to keep the
                // aspect. For example, a 200x100 image with maxIconWidth 50 gives rate 0.25 and
                // ends at 50x25.
                if (data.maxIconWidth > 0 && data.maxIconHeight > 0)
                {
                    RectTransform rt = image.GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(data.maxIconWidth, data.maxIconHeight);
                }
                else if (data.maxIconWidth > 0)
                {
                    RectTransform rt = image.GetComponent<RectTransform>();
                    float rate = data.maxIconWidth / rt.sizeDelta.x;
                    rt.sizeDelta = new Vector2(data.maxIconWidth, rt.sizeDelta.y * rate);
                }
                else if (data.maxIconHeight > 0)
                {
                    RectTransform rt = image.GetComponent<RectTransform>();
                    float rate = data.maxIconHeight / rt.sizeDelta.y;
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x * rate, data.maxIconHeight);
                }

                item.SetParent(layoutGroup.transform);
                item.localPosition = Vector3.zero;
                item.localScale = data.template.localScale;

                var toggle = item.GetComponent<Toggle>();
                if (toggle)
                {
                    toggle.group = layoutGroup.GetComponent<ToggleGroup>();
                }

                //按钮事件
                var btn = item.GetComponent<ToolIconButton>();
                if (btn)
                {
                    //锁定
                    if (index != 1024 && index > 0)
                    {
                        int startIndex = targetNode.startIndex > 0 ? targetNode.startIndex : 1;
                        if ((index - startIndex) % 2 == 0)
                        {
                            //免费
                            btn.lockType = ToolIconButton.LockType.None;
                        }
                        else
                        {
                            //在测试模式下解锁
                            if (GameKit.DEBUG.NO_LOCK)
                            {
                                btn.lockType = ToolIconButton.LockType.None;
                            }
                            else
                            {
                                //上锁
                                btn.lockType = ToolIconButton.LockType.Video;
                            }
                        }
                    }
                    else
                    {
                        //帮助和重置图标均免费使用
                        btn.lockType = ToolIconButton.LockType.None;
                    }

                    //按钮点击事件
                    btn.id = data.iconListName + targetNode.name + "_" + item.name;
                    // index, item, data and both callbacks are captured per item, so each listener
                    // acts on its own index.
                    btn.onClickEvent.AddListener(() =>
                    {
                        if (index != TargetNode.INDEX_RESET)
                        {
                            if (!string.IsNullOrEmpty(data.effectOnClickSidebar))
                            {
                                AudioManager.Instance.PlaySoundEffect(data.effectOnClickSidebar);
                                // Clearing the field on the shared data makes the sound play only
                                // on the first non-reset click across all items of this load.
                                data.effectOnClickSidebar = null;
                            }
                            //额外的点击逻辑
                            bool isHandle = false;
                            if (clickCallback != null)
                            {
                                isHandle = clickCallback(item.gameObject, index);
                            }
                            if (!isHandle)
                            {
                                //切换列表的图标
                                targetNode.UpdateIndex(index);
                                targetNode.PlayParticleEffect();
                            }
                        }
                        else
                        {
                            //按钮默认还原图标.索引也会变为原始状态
                            targetNode.ResetState();
                        }
                    });
                }

                //调整Content大小
                RectTransform rtLayout = layoutGroup.GetComponent<RectTransform>();
                // Holder size assumes every item has the template size. Vertically the height is
                // (h + space) * count - space; for example, h 100 and space 10 with three children
                // give 320.
                Vector2 size = data.template.GetComponent<RectTransform>().sizeDelta;
                if (scroll.vertical)
                {
                    rtLayout.sizeDelta = new Vector2(size.x, (size.y + data.itemSpace) * rtLayout.transform.childCount - data.itemSpace);
                }
                else
                {
                    rtLayout.sizeDelta = new Vector2((size.x + data.itemSpace) * rtLayout.transform.childCount - data.itemSpace, size.y);
                }
            }
            else
            {
                // The layout is shown and finishCallback runs only in this branch, so a load in
                // which every index yields an icon stays hidden.
                RectTransform rtLayout = layoutGroup.GetComponent<RectTransform>();
                //最后一个物体添加完成。适配content
                if (scroll.vertical)
                {
                    rtLayout.anchoredPosition = Vector2.zero;
                    // The content takes the holder's length on the scroll axis and keeps its other
                    // side, so the ScrollRect can scroll across every item.
                    rtContent.sizeDelta = new Vector2(rtContent.sizeDelta.x, rtLayout.sizeDelta.y);
                    rtContent.anchoredPosition = Vector2.zero;
                }
                else
                {
                    rtLayout.anchoredPosition = Vector2.zero;
                    rtContent.sizeDelta = new Vector2(rtLayout.sizeDelta.x, rtContent.sizeDelta.y);
                    rtContent.anchoredPosition = Vector2.zero;
                }

                //渐显布局
                layoutGroup.gameObject.SetActive(true);

                // SetupOffset hides the holder and moves it one full length off its rest position;
                // ScanIn then tweens it back to zero.
                SetupOffset(true);

                ScanIn(data.delayScanIn, data.durationScanIn);

                if (null != finishCallback) { finishCallback(); }
            }
        }

        public void ReloadSidebar(SidebarData data, ClickItemHandler clickCallback = null, Action finishCallback = null)
        {
            //按钮基本数据
            TargetNode node = data.targetNode;
            // Returns with only a warning when the node, template or iconFormat is missing, which
            // leaves the previous items in place.
            if (null == node)
            {
                UnityEngine.Debug.LogWarning(" [targetNode] is null!");
                return;
            }
            if (null == data.template || string.IsNullOrEmpty(node.iconFormat))
            {
                UnityEngine.Debug.LogWarning("[template] or [iconFormat] is null!");
                return;
            }

            // Order matters: the content and holder must exist before clearing, old children must
            // be gone before AddItem counts them, and the holder stays hidden until AddItem's
            // finish step.
            InitContent();

            ClearContent();

            UpdateLayoutGroup(data);

            layoutGroup.gameObject.SetActive(false);

            ReloadData(data, clickCallback, finishCallback);
        }

        void ReloadData(SidebarData data, ClickItemHandler clickCallback = null, Action finishCallback = null)
        {
            var node = data.targetNode;
            //初始化重置数据
            if (null != data.spriteReset)
            {
                // The reset item comes first, only when spriteReset is set. It is followed by
                // listIcon.Length items starting at node.startIndex and then one more index just
                // past them; for example, startIndex 1 with four icons gives 1 to 4, then 5.
                AddItem(data, TargetNode.INDEX_RESET, clickCallback, finishCallback);
            }

            int index = node.startIndex;
            //添加真实的数据
            for (int i = 0; i < data.targetNode.listIcon.Length; i++)
            {
                AddItem(data, index, clickCallback, finishCallback);
                index++;
            }

            //添加帮助数据
            AddItem(data, index, clickCallback, finishCallback);
        }

        public void SetupOffset(bool setup = true)
        {
            if (null == layoutGroup) { return; }

            RectTransform rtLayout = layoutGroup.GetComponent<RectTransform>();
            if (setup)
            {
                layoutGroup.gameObject.SetActive(false);
                if (scroll.vertical)
                {
                    // Vertical shifts the holder up by its height, so a height of 320 gives y 320;
                    // horizontal shifts it left by its width.
                    rtLayout.anchoredPosition = new Vector2(0, rtLayout.sizeDelta.y * 1f);
                }
                else
                {
                    rtLayout.anchoredPosition = new Vector2(-rtLayout.sizeDelta.x * 1f, 0);
                }
            }
            else
            {
                layoutGroup.gameObject.SetActive(true);
                rtLayout.anchoredPosition = Vector2.zero;
            }
        }

        public void ScanIn(float delay = 0.2f, float duration = 0.5f)
        {
            if (null == layoutGroup) { return; }

            RectTransform rtLayout = layoutGroup.GetComponent<RectTransform>();
            // DOKill(false) stops any running tween on the holder without jumping it to its end,
            // so repeated calls restart from the current position.
            rtLayout.DOKill(false);
            if (scroll.vertical)
            {
                // OnStart turns the holder on only when the delayed tween begins, which keeps it
                // hidden through the delay.
                rtLayout.DOAnchorPosY(0, duration).SetDelay(delay).OnStart(() =>
                {
                    layoutGroup.gameObject.SetActive(true);
                }).SetEase(Ease.InOutSine);
            }
            else
            {
                rtLayout.DOAnchorPosX(0, duration).SetDelay(delay).OnStart(() =>
                {
                    layoutGroup.gameObject.SetActive(true);
                }).SetEase(Ease.InOutSine);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Records the pressed button, or null, for OnEndDrag's tap check.
            button = null;
            if (eventData.pointerPress)
            {
                button = eventData.pointerPress.GetComponent<ToolIconButton>();
            }
            dragStartTime = Time.realtimeSinceStartup;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            float duration = Time.realtimeSinceStartup - dragStartTime;

            // Only drags shorter than 0.1 s of real time can count as taps.
            if (duration < 0.1f)
            {
                bool select = false;
                // The limit is 20 px on device and 10 in the editor. A tap needs total movement
                // below the limit or cross-axis movement below 2.5 times it. For example, a
                // vertical list with offset (30, 200) on device moves more than 20, but |x| 30 is
                // under 50, so it selects.
                float distanceLimit = 20.0f;
                if (GameKit.isEdior)
                {
                    distanceLimit = 10.0f;
                }

                var offset = (eventData.position - eventData.pressPosition);
                if (Vector2.Distance(Vector2.zero, offset) < distanceLimit)
                {
                    select = true;
                }
                else if (isVertical)
                {
                    if (Mathf.Abs(offset.x) < (distanceLimit * 2.5f))
                    {
                        select = true;
                    }
                }
                else
                {
                    if (Mathf.Abs(offset.y) < (distanceLimit * 2.5f))
                    {
                        select = true;
                    }
                }
                if (select)
                {
                    OnSelectButton(eventData);
                }
            }

            // Turns scrolling back on along the axis captured at init.
            if (isVertical)
            {
                scroll.vertical = true;
            }
            else
            {
                scroll.horizontal = true;
            }

            dragStartTime = Time.realtimeSinceStartup;
        }

        public void OnDrag(PointerEventData eventData)
        {
            dragging = true;
        }

        void OnSelectButton(PointerEventData eventData)
        {
            // Replays the end-drag event as a click on the recorded button and on any UITouch it
            // carries, so a quick short flick acts as a press.
            if (null != button)
            {
                button.OnPointerClick(eventData);
                UITouch touch = button.GetComponent<UITouch>();
                if (touch)
                {
                    touch.OnPointerClick(eventData);
                }
            }
        }
    }
}
