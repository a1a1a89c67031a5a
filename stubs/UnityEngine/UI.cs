// Stands in for the Unity engine (UnityEngine.UI): written from the game's calls; components hold their values and buttons, toggles, sliders, input fields and scroll rects invoke their listeners; nothing renders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Graphics

    /// <summary>
    /// A UI element that would be drawn: its color and material, and the CanvasRenderer color that cross-fades set
    /// (at once: nothing is drawn in between). The transform is a RectTransform when the object was made with one.
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Material m_Material;
        private CanvasRenderer _canvasRenderer;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer =>
            _canvasRenderer != null ? _canvasRenderer : (_canvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>());

        /// <summary>The material set on this graphic (null: the default UI material).</summary>
        public virtual Material material
        {
            get => m_Material;
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                UpdateMaterial();
            }
        }

        /// <summary>Hands the material to the CanvasRenderer; a subclass may keep it from doing so.</summary>
        protected virtual void UpdateMaterial() => canvasRenderer.Material = m_Material;

        /// <summary>Where a graphic would build the geometry it draws; nothing is drawn, so none is built.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { }

        public virtual void SetNativeSize() { }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        /// <summary>Sets the CanvasRenderer color to where the fade would end (the RGB and/or alpha of the target).</summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            var current = canvasRenderer.GetColor();
            canvasRenderer.SetColor(new Color(useRGB ? targetColor.r : current.r, useRGB ? targetColor.g : current.g,
                useRGB ? targetColor.b : current.b, useAlpha ? targetColor.a : current.a));
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>The geometry a graphic builds in OnPopulateMesh (none: nothing is drawn).</summary>
    public class VertexHelper { }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        /// <summary>Never null: setting null gives the empty string.</summary>
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        /// <summary>The sprite shown: the override when one is set, else sprite.</summary>
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }

        public Type type { get => m_Type; set => m_Type = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }

        /// <summary>How much of a Filled image shows, 0 to 1.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        /// <summary>Sizes the rect to the shown sprite's pixel size (one UI unit a pixel), anchors together.</summary>
        public override void SetNativeSize()
        {
            var shown = overrideSprite;
            var rt = rectTransform;
            if (shown == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(shown.rect.width, shown.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set => m_Texture = value; }

        /// <summary>The part of the texture shown, in UV units (0,0,1,1 the whole).</summary>
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    // Controls

    /// <summary>
    /// A control that can be interactable: it is when its own flag is set and no CanvasGroup above it (up to one that
    /// ignores parent groups) turns interaction off. The target graphic defaults to a Graphic on the same object.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic != null ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Graphic>());
            set => m_TargetGraphic = value;
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var stop = false;
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.interactable) return false;
                    stop |= group.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        protected static bool LeftButton(PointerEventData eventData) =>
            eventData == null || eventData.button == PointerEventData.InputButton.Left;
    }

    /// <summary>A left click on an active, interactable button invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!LeftButton(eventData) || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        // A copy made by Instantiate starts with no runtime listeners, as in Unity.
        internal override Object MemberwiseCopy()
        {
            var copy = (Button)base.MemberwiseCopy();
            copy.m_OnClick = m_OnClick.CopyPersistent<ButtonClickedEvent>();
            return copy;
        }
    }

    /// <summary>
    /// An on/off control. Changing isOn invokes onValueChanged; in an active group, turning one on turns the group's
    /// others off, and the last one on stays on unless the group allows switching off. A click flips it.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public ToggleGroup group
        {
            get => m_Group;
            set => SetToggleGroup(value, true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMember)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMember) m_Group = newGroup;
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (m_IsOn) newGroup.NotifyToggleOn(this, true);
            }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) m_OnValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!LeftButton(eventData) || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        internal override Object MemberwiseCopy()
        {
            var copy = (Toggle)base.MemberwiseCopy();
            copy.m_OnValueChanged = m_OnValueChanged.CopyPersistent<ToggleEvent>();
            return copy;
        }
    }

    /// <summary>
    /// The toggles that name this group and are active: at most one of them is on; with allowSwitchOff off, one stays on
    /// once the group has started.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [NonSerialized] private List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
            base.OnEnable();
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => _toggles.Remove(toggle);

        /// <summary>Turns off every toggle of the group but the one given.</summary>
        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var other in _toggles.ToArray())
                if (other != toggle) other.Set(false, sendCallback);
        }

        internal bool AnyTogglesOn() => _toggles.Any(t => t.isOn);

        /// <summary>Turns every toggle off, even when the group does not allow switching off.</summary>
        public void SetAllTogglesOff(bool sendCallback = true)
        {
            var allowed = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            try
            {
                foreach (var toggle in _toggles.ToArray()) toggle.Set(false, sendCallback);
            }
            finally { m_AllowSwitchOff = allowed; }
        }

        private void EnsureValidState()
        {
            _toggles.RemoveAll(t => t == null);
            if (!m_AllowSwitchOff && _toggles.Count > 0 && !AnyTogglesOn()) _toggles[0].isOn = true;
            var on = _toggles.Where(t => t.isOn).ToList();
            for (var i = 1; i < on.Count; i++) on[i].isOn = false;
        }

        internal override Object MemberwiseCopy()
        {
            var copy = (ToggleGroup)base.MemberwiseCopy();
            copy._toggles = new List<Toggle>();
            return copy;
        }
    }

    /// <summary>A value between minValue and maxValue (whole when wholeNumbers); a change invokes onValueChanged.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue == value) return;
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value) return;
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                if (m_WholeNumbers == value) return;
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        public virtual float value { get => m_Value; set => Set(value); }

        private float Clamp(float input)
        {
            var clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(clamped) : clamped;
        }

        private void Set(float input)
        {
            var newValue = Clamp(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }

        internal override Object MemberwiseCopy()
        {
            var copy = (Slider)base.MemberwiseCopy();
            copy.m_OnValueChanged = m_OnValueChanged.CopyPersistent<SliderEvent>();
            return copy;
        }
    }

    /// <summary>Editable text: setting text shows it in textComponent and invokes onValueChanged when it changes.</summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private OnChangeEvent m_OnEndEdit = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public OnChangeEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        /// <summary>The field loses the focus: the edit ends with the text typed.</summary>
        public void OnDeselect(EventSystems.BaseEventData eventData) => m_OnEndEdit.Invoke(m_Text);

        // A copy made by Instantiate starts with no runtime listeners, as in Unity.
        internal override Object MemberwiseCopy()
        {
            var copy = (InputField)base.MemberwiseCopy();
            copy.m_OnValueChanged = m_OnValueChanged.CopyPersistent<OnChangeEvent>();
            copy.m_OnEndEdit = m_OnEndEdit.CopyPersistent<OnChangeEvent>();
            return copy;
        }

        public Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        /// <summary>Never null: setting null gives the empty string.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }
    }

    /// <summary>
    /// Scrolls content inside viewport (its own rect when none). Normalized positions come from where the content's rect
    /// lies against the viewport's: 0 is content's left (bottom) edge at the viewport's, 1 its right (top) edge at the
    /// viewport's. Each LateUpdate moves content by velocity (slowing down) and invokes onValueChanged when it moved.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 _velocity;
        private bool _tracked;
        private Vector3 _prevContentPosition;
        private Vector2 _prevContentSize;
        private Vector2 _prevViewSize;

        public RectTransform content { get => m_Content; set { m_Content = value; _tracked = false; } }
        public RectTransform viewport { get => m_Viewport; set { m_Viewport = value; _tracked = false; } }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Units a second the content moves by, in the viewport's space.</summary>
        public Vector2 velocity { get => _velocity; set => _velocity = value; }

        public void StopMovement() => _velocity = Vector2.zero;

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        /// <summary>The content's and the viewport's extents along the axis, in the viewport's local space.</summary>
        private bool Extents(int axis, out float contentMin, out float contentMax, out float viewMin, out float viewMax)
        {
            contentMin = contentMax = viewMin = viewMax = 0f;
            var view = ViewRect;
            if (m_Content == null || view == null) return false;
            var viewRect = view.rect;
            viewMin = axis == 0 ? viewRect.xMin : viewRect.yMin;
            viewMax = axis == 0 ? viewRect.xMax : viewRect.yMax;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = float.MaxValue;
            contentMax = float.MinValue;
            foreach (var corner in corners)
            {
                var local = view.InverseTransformPoint(corner);
                var v = axis == 0 ? local.x : local.y;
                contentMin = Mathf.Min(contentMin, v);
                contentMax = Mathf.Max(contentMax, v);
            }
            return true;
        }

        private float GetNormalizedPosition(int axis)
        {
            if (!Extents(axis, out var contentMin, out var contentMax, out var viewMin, out var viewMax)) return 0f;
            var hidden = (contentMax - contentMin) - (viewMax - viewMin);
            if (hidden <= 0f) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (!Extents(axis, out var contentMin, out var contentMax, out var viewMin, out var viewMax)) return;
            var hidden = (contentMax - contentMin) - (viewMax - viewMin);
            var shift = viewMin - value * hidden - contentMin;
            if (Mathf.Abs(shift) > 0.001f) MoveContent(axis == 0 ? new Vector2(shift, 0f) : new Vector2(0f, shift));
        }

        /// <summary>Moves the content by an offset given in the viewport's local space.</summary>
        private void MoveContent(Vector2 offset)
        {
            var view = ViewRect;
            var worldOffset = view.TransformPoint(new Vector3(offset.x, offset.y)) - view.TransformPoint(Vector3.zero);
            m_Content.position = m_Content.position + worldOffset;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null || ViewRect == null) return;
            if (!_tracked) Track();
            var dt = Time.unscaledDeltaTime;
            if (_velocity != Vector2.zero && dt > 0f)
            {
                MoveContent(_velocity * dt);
                _velocity *= Mathf.Pow(m_DecelerationRate, dt);
                if (_velocity.magnitude < 1f) _velocity = Vector2.zero;
            }
            if (m_Content.localPosition != _prevContentPosition || m_Content.rect.size != _prevContentSize || ViewRect.rect.size != _prevViewSize)
            {
                Track();
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        /// <summary>Remembers where the content is, to tell a later move.</summary>
        private void Track()
        {
            _prevContentPosition = m_Content.localPosition;
            _prevContentSize = m_Content.rect.size;
            _prevViewSize = ViewRect.rect.size;
            _tracked = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _tracked = false;
        }

        protected override void OnDisable()
        {
            _velocity = Vector2.zero;
            base.OnDisable();
        }

        internal override Object MemberwiseCopy()
        {
            var copy = (ScrollRect)base.MemberwiseCopy();
            copy.m_OnValueChanged = new ScrollRectEvent();
            return copy;
        }
    }

    // Layout: the components hold their values; nothing is laid out.

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }

    /// <summary>Sizes a layout would give the element; -1 is unset.</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;

        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing is laid out, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }
}
