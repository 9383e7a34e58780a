// Stand-in for the Unity engine: UnityEvents, EventSystems and the UI components (as data plus click events).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>
        /// Always 0 here, as no persistent listeners exist in this stub, while Unity counts those
        /// set up in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        protected Delegate[] Snapshot() => listeners.ToArray();
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (UnityAction d in Snapshot()) d(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Snapshot()) d(arg0); }
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in Snapshot()) d(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerEnter { get; set; }
        public InputButton button { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; } = 1;
    }

    public class EventSystem : UIBehaviour
    {
        internal static EventSystem cur;
        public static EventSystem current
        {
            // With no EventSystem set, one is created on first use here; Unity returns null.
            get { if (cur == null) cur = (EventSystem)Activator.CreateInstance(typeof(EventSystem), true); return cur; }
            set { cur = value; }
        }
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId)
        {
            // pointerId is ignored; a live host target with a RectTransform counts as a hit, then
            // each enabled raycast Graphic is tested by its screen rectangle alone, with no masks,
            // sorting or blocking, unlike Unity's raycast through its input modules.
            var ht = EngineHost.hostTarget;
            if (ht != null && !ht.destroyed && ht.transform is RectTransform) return true;
            var p = Input.mousePosition;
            var cam = Camera.main;
            foreach (var g in Object.FindObjectsOfType<UnityEngine.UI.Graphic>())
            {
                if (!g.raycastTarget || !g.enabled || !(g.transform is RectTransform)) continue;
                var (min, max) = ScreenArea(g.transform, cam);
                if (p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y) return true;
            }
            return false;
        }
        // The screen area of a rect: a root canvas, or what is no rect, covers the screen; a stretched axis
        // (anchorMin != anchorMax) spans its parent's area between the anchors, plus the offsets; else sizeDelta.
        static (Vector2 min, Vector2 max) ScreenArea(Transform t, Camera cam)
        {
            var rt = t as RectTransform;
            if (rt == null || (rt.GetComponent<Canvas>() != null && !(rt.parent is RectTransform))) return (Vector2.zero, new Vector2(Screen.width, Screen.height));
            var c = cam.WorldToScreenPoint(rt.position);
            var s = rt.lossyScale * (Screen.height / (2f * cam.orthographicSize));
            float w = Math.Abs(rt.sizeDelta.x * s.x) / 2f, h = Math.Abs(rt.sizeDelta.y * s.y) / 2f;
            Vector2 min = new Vector2(c.x - w, c.y - h), max = new Vector2(c.x + w, c.y + h);
            if (rt.anchorMin == rt.anchorMax) return (min, max);
            var (pMin, pMax) = ScreenArea(rt.parent, cam);
            if (rt.anchorMin.x != rt.anchorMax.x)
            {
                min.x = pMin.x + (pMax.x - pMin.x) * rt.anchorMin.x + rt.offsetMin.x * s.x;
                max.x = pMin.x + (pMax.x - pMin.x) * rt.anchorMax.x + rt.offsetMax.x * s.x;
            }
            if (rt.anchorMin.y != rt.anchorMax.y)
            {
                min.y = pMin.y + (pMax.y - pMin.y) * rt.anchorMin.y + rt.offsetMin.y * s.y;
                max.y = pMin.y + (pMax.y - pMin.y) * rt.anchorMax.y + rt.offsetMax.y * s.y;
            }
            return (min, max);
        }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject g) => currentSelectedGameObject = g;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetNativeSize() { }
        public void SetAllDirty() { }
        /// <summary>
        /// Alpha is written to color at once and duration and ignoreTimeScale are ignored; Unity
        /// fades the CanvasRenderer over time and leaves color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = m_Color; c.a = alpha; m_Color = c; }
    }
    public abstract class MaskableGraphic : Graphic { public bool maskable { get; set; } = true; }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] Type m_Type;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] bool m_PreserveAspect;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        /// <summary>
        /// Shares the sprite field here, so setting it replaces sprite; in Unity it is a separate
        /// override that leaves sprite alone.
        /// </summary>
        public Sprite overrideSprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public Type type { get => m_Type; set => m_Type = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public override void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
        public override void SetNativeSize() { if (m_Texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height); }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public bool supportRichText { get; set; } = true;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour { [SerializeField] bool m_ShowMaskGraphic = true; public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; } }
    public class RectMask2D : UIBehaviour { }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        /// <summary>
        /// Any button triggers the click here, as eventData is not read; Unity reacts only to the
        /// left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public Graphic graphic;
        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.toggles.Remove(this); m_Group = value; if (value != null && !value.toggles.Contains(this)) value.toggles.Add(this); if (value != null && m_IsOn) value.TurnOffOthers(this); }
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (value && m_Group != null) m_Group.TurnOffOthers(this);
            if (notify) onValueChanged.Invoke(value);
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff) return;
            isOn = !m_IsOn;
        }
        void Awake() { if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this); }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        internal void TurnOffOthers(Toggle on) { foreach (var t in toggles.ToArray()) if (t != on && t) t.isOn = false; }
        public bool AnyTogglesOn() => toggles.Exists(t => t && t.isOn);
        public void SetAllTogglesOff() { foreach (var t in toggles.ToArray()) if (t) t.isOn = false; }
        public void NotifyToggleOn(Toggle t) => TurnOffOthers(t);
        public void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        public void UnregisterToggle(Toggle t) => toggles.Remove(t);
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] float m_H, m_V = 1f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        /// <summary>
        /// Normalized positions are stored values only and never move content here; Unity derives
        /// them from the content and viewport bounds and moves the content when they are set.
        /// </summary>
        public float horizontalNormalizedPosition { get => m_H; set => m_H = value; }
        public float verticalNormalizedPosition { get => m_V; set => m_V = value; }
        public Vector2 normalizedPosition { get => new Vector2(m_H, m_V); set { m_H = value.x; m_V = value.y; } }
        public Vector2 velocity { get; set; }
        public void StopMovement() => velocity = Vector2.zero;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        /// <summary>
        /// Layout groups here only hold their settings and never place children, unlike Unity.
        /// </summary>
        [SerializeField] RectOffset m_Padding = new RectOffset();
        [SerializeField] TextAnchor m_ChildAlignment;
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        [SerializeField] bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true, m_ChildControlWidth, m_ChildControlHeight;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }
}
