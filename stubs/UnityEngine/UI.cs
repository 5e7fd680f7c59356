// Stand-in for the Unity engine: UnityEngine.UI controls; they keep their state and raise their events, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Meshes are never built (nothing is drawn), so a graphic's OnPopulateMesh is not called.
    public class VertexHelper
    {
        public void Clear() { }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { }
        public void AddTriangle(int idx0, int idx1, int idx2) { }
    }

    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public virtual Texture mainTexture => null;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public CanvasRenderer canvasRenderer => (CanvasRenderer)gameObject.GetComponent(typeof(CanvasRenderer));

        public virtual void SetNativeSize() { }
        public virtual void SetVerticesDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
        /// <summary>
        /// The alpha is set at once, and duration and ignoreTimeScale are ignored, while Unity
        /// fades the CanvasRenderer's alpha over the duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
        /// <summary>
        /// This is always the plain rect in this stub, while Unity snaps it to pixels on a
        /// pixel-perfect screen-space canvas.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform.rect;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1 }
        public enum OriginVertical { Bottom = 0, Top = 1 }

        Sprite m_Sprite;
        float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public int fillOrigin { get; set; }
        public override void SetNativeSize()
        {
            // Unity also divides the size by the image's pixels-per-unit and sets anchorMax to
            // anchorMin, while here the sprite's pixel size is used as is and the anchors stay.
            if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        readonly TextGenerator m_generator = new TextGenerator(), m_layoutGenerator = new TextGenerator();

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        /// <summary>
        /// This is fixed at 1 here, while Unity takes the canvas scale factor, or the font sizes'
        /// ratio for a non-dynamic font.
        /// </summary>
        public float pixelsPerUnit => 1f;

        /// <summary>
        /// It is filled again on every read from the current text and rect size, while Unity fills
        /// it when the graphic rebuilds.
        /// </summary>
        public TextGenerator cachedTextGenerator { get { m_generator.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size)); return m_generator; } }
        public TextGenerator cachedTextGeneratorForLayout => m_layoutGenerator;
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            font = font, fontSize = fontSize, lineSpacing = lineSpacing, generationExtents = extents,
            horizontalOverflow = horizontalOverflow, verticalOverflow = verticalOverflow, scaleFactor = 1f
        };
        public virtual float preferredWidth => m_layoutGenerator.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero));
        public virtual float preferredHeight => m_layoutGenerator.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.width, 0)));
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color disabledColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, disabledColor = new Color32(200, 200, 200, 128) };

        // False while a CanvasGroup above the control turns interaction off.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            // A CanvasGroup with ignoreParentGroups does not end this walk up the parents, as it
            // does in Unity.
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.FindComponent(typeof(CanvasGroup)) is CanvasGroup g && g.isActiveAndEnabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleGroup m_Group;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (m_IsOn && value != null && isActiveAndEnabled) value.NotifyToggleOn(this);
            }
        }

        // Setting isOn raises onValueChanged when it changes; in a group, turning one on first turns the others off, as in Unity.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                if (!value && m_Group != null && !m_Group.allowSwitchOff && isActiveAndEnabled && !m_Group.ActiveToggles().Any(t => t != this)) return;
                m_IsOn = value;
                if (value && m_Group != null && isActiveAndEnabled) m_Group.NotifyToggleOn(this);
                if (graphic != null) graphic.canvasRenderer.SetAlpha(value ? 1f : 0f);
                onValueChanged.Invoke(value);
            }
        }

        void Flip()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Flip();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Flip(); }
    }

    // The group's members are the active toggles whose group is this one.
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }

        public IEnumerable<Toggle> ActiveToggles() => Members().Where(t => t.isOn);
        IEnumerable<Toggle> Members() => Object.FindObjectsOfType<Toggle>().Where(t => t.group == this);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Members().ToArray())
                if (t != toggle) SwitchOff(t);
        }
        public void SetAllTogglesOff()
        {
            foreach (Toggle t in Members().ToArray()) SwitchOff(t);
        }
        void SwitchOff(Toggle t)
        {
            bool allow = allowSwitchOff;
            allowSwitchOff = true;
            t.isOn = false;
            allowSwitchOff = allow;
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float m_Value, m_MinValue, m_MaxValue = 1f;
        bool m_WholeNumbers;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }

        // The value is clamped to [minValue, maxValue] (and rounded with wholeNumbers); a change raises onValueChanged.
        void Set(float input)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }

        // A drag moves the handle with the pointer: the value by the drag's share of the slider's width.
        public void OnDrag(PointerEventData eventData)
        {
            float width = transform is RectTransform rt ? rt.rect.width : 0;
            // This moves by the pointer's delta, with no active, interactable or left-button
            // check, while Unity checks all three and places the handle at the pointer's position.
            if (width > 0) normalizedValue += eventData.delta.x / width;
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get; set; }
        // The prefab's placeholder: the field's child "Placeholder" with its Text, as Unity's default InputField has it.
        Graphic m_Placeholder;
        public Graphic placeholder { get => m_Placeholder ?? (m_Placeholder = transform.Find("Placeholder").GetComponent<Text>()); set => m_Placeholder = value; }

        // Setting text keeps characterLimit and raises onValueChanged on a change (as Unity does).
        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        // Host side: the user selects the field's text, types s over it (each character through
        // onValidateInput) and ends the edit.
        public void SimulateTyping(string s)
        {
            if (!IsActive() || !IsInteractable()) return;
            string typed = "";
            foreach (char c in s ?? "")
            {
                if (characterLimit > 0 && typed.Length >= characterLimit) break;
                char added = onValidateInput != null ? onValidateInput(typed, typed.Length, c) : c;
                if (added == '\0') continue;
                typed += added;
                text = typed;
            }
            onEndEdit.Invoke(m_Text);
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        float m_Horizontal, m_Vertical;
        // The prefab's parts as the game's scroll views have them: the child "content", seen through the view itself.
        RectTransform m_Content, m_Viewport;
        public RectTransform content { get => m_Content ?? (RectTransform)transform.FindExisting("content"); set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport ?? (RectTransform)transform; set => m_Viewport = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public float elasticity { get; set; } = 0.1f;
        public float scrollSensitivity { get; set; } = 1f;
        protected RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

        // The stored positions (0..1); where the content is larger than the view they also place it.
        public float horizontalNormalizedPosition { get => m_Horizontal; set { m_Horizontal = Mathf.Clamp01(value); Place(0, m_Horizontal); } }
        public float verticalNormalizedPosition { get => m_Vertical; set { m_Vertical = Mathf.Clamp01(value); Place(1, m_Vertical); } }

        float Hidden(int axis) => content == null ? 0 : content.rect.size[axis] - viewRect.rect.size[axis];
        float ContentMin(int axis) => content.localPosition[axis] + content.rect.min[axis];

        void Place(int axis, float normalized)
        {
            float hidden = Hidden(axis);
            if (hidden <= 0) return;
            Vector3 p = content.localPosition;
            p[axis] += viewRect.rect.min[axis] - normalized * hidden - ContentMin(axis);
            content.localPosition = p;
        }

        void ReadBack()
        {
            if (Hidden(0) > 0) m_Horizontal = Mathf.Clamp01((viewRect.rect.min.x - ContentMin(0)) / Hidden(0));
            if (Hidden(1) > 0) m_Vertical = Mathf.Clamp01((viewRect.rect.min.y - ContentMin(1)) / Hidden(1));
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || eventData.button != PointerEventData.InputButton.Left) return;
            Vector2 d = eventData.delta;
            if (!horizontal) d.x = 0;
            if (!vertical) d.y = 0;
            // The content moves by the raw delta with no clamping or elastic pull, and elasticity
            // is never read, unlike Unity's ScrollRect.
            content.localPosition += (Vector3)d;
            ReadBack();
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
    }

    /// <summary>
    /// Layout groups only hold their settings here, and children are never placed or resized as
    /// Unity's layout system does.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1 }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    /// <summary>
    /// It only holds its settings, and no scale factor reaches a canvas, unlike Unity.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0 }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour { }
    /// <summary>
    /// No clipping or outline effect happens here, unlike Unity's Mask and Outline.
    /// </summary>
    public class Mask : UIBehaviour { }
    public class Outline : UIBehaviour { }
    public class Dropdown : Selectable { }
}
