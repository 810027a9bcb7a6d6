// Stand-in for the Unity engine's UI: RectTransform, Canvas, CanvasGroup, RectTransformUtility and the
// UnityEngine.UI components as plain data with the engine's events (Button.onClick; Slider/Toggle/
// Dropdown/InputField fire onValueChanged only when the value changes). The canvas is screen-space
// overlay: world positions of UI elements are screen pixels.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 mSizeDelta = new Vector2(100, 100);
        internal Vector2 mPivot = new Vector2(0.5f, 0.5f);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            RectTransform rt = other as RectTransform;
            if (rt == null)
                return;
            mSizeDelta = rt.mSizeDelta;
            mPivot = rt.mPivot;
        }

        public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }
        public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }

        // Anchors stay at the parent's centre, so the size is sizeDelta.
        public Rect rect
        {
            get { return new Rect(-mPivot.x * mSizeDelta.x, -mPivot.y * mSizeDelta.y, mSizeDelta.x, mSizeDelta.y); }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        // Bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        internal Rect ScreenRect
        {
            get
            {
                Vector3[] c = new Vector3[4];
                GetWorldCorners(c);
                Vector3 lo = Vector3.Min(Vector3.Min(c[0], c[1]), Vector3.Min(c[2], c[3]));
                Vector3 hi = Vector3.Max(Vector3.Max(c[0], c[1]), Vector3.Max(c[2], c[3]));
                return Rect.MinMaxRect(lo.x, lo.y, hi.x, hi.y);
            }
        }
    }

    /// <summary>
    /// This Canvas holds no settings, none of Unity's renderMode, sortingOrder or scaleFactor, so
    /// nothing here can switch it away from overlay or scale its pixels.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Whether the groups over t let it be used (interactable) or hit (blocksRaycasts).
        internal static bool Allow(Transform t, bool forRaycast)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                        continue;
                    if (forRaycast ? !g.blocksRaycasts : !g.interactable)
                        return false;
                    if (g.ignoreParentGroups)
                        return true;
                }
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        // A screen-space overlay canvas (camera null): world positions are screen pixels.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string mText = "";

        public virtual string text { get { return mText; } set { mText = value ?? ""; } }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public FontStyle fontStyle { get; set; }

        // No font is laid out here: about half the font size per character.
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in mText.Split('\n'))
                    longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        // Interactable itself and under no CanvasGroup that says otherwise.
        public virtual bool IsInteractable() { return interactable && CanvasGroup.Allow(transform, false); }
        public virtual void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float mMin;
        float mMax = 1f;
        float mValue;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get { return mMin; } set { if (mMin != value) { mMin = value; Set(mValue, true); } } }
        public float maxValue { get { return mMax; } set { if (mMax != value) { mMax = value; Set(mValue, true); } } }
        public float value { get { return mValue; } set { Set(value, true); } }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, mMin, mMax);
            if (mValue == v)
                return;
            mValue = v;
            if (sendCallback)
                onValueChanged.Invoke(v);
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool mIsOn;
        ToggleGroup mGroup;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return mGroup; }
            set
            {
                if (mGroup != null)
                    mGroup.mToggles.Remove(this);
                mGroup = value;
                if (value != null)
                {
                    value.mToggles.Add(this);
                    if (mIsOn)
                        value.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn { get { return mIsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        // In a group that can't be switched off, the last toggle on stays on (and nothing changes).
        void Set(bool value, bool sendCallback)
        {
            if (mIsOn == value)
                return;
            mIsOn = value;
            if (mGroup != null && mGroup.isActiveAndEnabled && IsActive())
            {
                if (!mIsOn && !mGroup.AnyTogglesOn() && !mGroup.allowSwitchOff)
                {
                    // Unity in this case also calls NotifyToggleOn and, when sendCallback is set,
                    // fires onValueChanged with true; this stub returns with neither.
                    mIsOn = true;
                    return;
                }
                if (mIsOn)
                    mGroup.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback)
                onValueChanged.Invoke(mIsOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> mToggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }
        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // Any toggle is accepted here, even one not in mToggles, which then turns off every
            // toggle of the group; Unity's ToggleGroup throws an ArgumentException for a toggle
            // that is not part of it.
            foreach (Toggle t in mToggles.ToArray())
            {
                if (t == toggle)
                    continue;
                if (sendCallback)
                    t.isOn = false;
                else
                    t.SetIsOnWithoutNotify(false);
            }
        }
        public bool AnyTogglesOn() { return mToggles.Exists(t => t.isOn); }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        List<OptionData> mOptions = new List<OptionData>();
        int mValue;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public Text captionText { get; set; }
        public Image captionImage { get; set; }

        public List<OptionData> options { get { return mOptions; } set { mOptions = value; RefreshShownValue(); } }
        public int value { get { return mValue; } set { Set(value, true); } }

        // Clamped to the options; no event when that leaves it unchanged or when there are none.
        void Set(int input, bool sendCallback)
        {
            // The comparison uses the clamped index, so with three options and value 2, setting 5
            // fires nothing; Unity compares the unclamped input, stores the clamped 2 and fires
            // onValueChanged with 2.
            if (mOptions.Count == 0 || Mathf.Clamp(input, 0, mOptions.Count - 1) == mValue)
                return;
            mValue = Mathf.Clamp(input, 0, mOptions.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                onValueChanged.Invoke(mValue);
        }

        public void RefreshShownValue()
        {
            OptionData data = mOptions.Count > 0 ? mOptions[Mathf.Clamp(mValue, 0, mOptions.Count - 1)] : new OptionData();
            if (captionText != null)
                captionText.text = data.text ?? "";
            if (captionImage != null)
            {
                captionImage.sprite = data.image;
                captionImage.enabled = data.image != null;
            }
        }

        public void ClearOptions()
        {
            mOptions.Clear();
            mValue = 0;
            RefreshShownValue();
        }
        public void AddOptions(List<OptionData> options)
        {
            mOptions.AddRange(options);
            RefreshShownValue();
        }
        public void AddOptions(List<string> options)
        {
            foreach (string s in options)
                mOptions.Add(new OptionData(s));
            RefreshShownValue();
        }
        public void AddOptions(List<Sprite> options)
        {
            foreach (Sprite s in options)
                mOptions.Add(new OptionData(s));
            RefreshShownValue();
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        string mText = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public Text textComponent { get; set; }

        public string text { get { return mText; } set { SetText(value, true); } }

        void SetText(string value, bool sendCallback)
        {
            // No line type, character limit or content type applies, so newlines and tabs are
            // stored as given; Unity's InputField, single-line by default, strips them and filters
            // the text before storing it.
            value = value ?? "";
            if (mText == value)
                return;
            mText = value;
            if (textComponent != null)
                textComponent.text = value;
            if (sendCallback)
                onValueChanged.Invoke(value);
        }
    }

    // Hits the active UI graphics under this raycaster whose screen rect holds the point, topmost first.
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            List<Graphic> drawn = new List<Graphic>();
            Collect(transform, drawn);
            for (int i = drawn.Count - 1; i >= 0; i--)
            {
                Graphic g = drawn[i];
                RectTransform rt = g.rectTransform;
                if (rt == null || !rt.ScreenRect.Contains(eventData.position) || !CanvasGroup.Allow(g.transform, true))
                    continue;
                RaycastResult r = new RaycastResult();
                r.gameObject = g.gameObject;
                r.module = this;
                r.index = resultAppendList.Count;
                r.depth = i;
                r.screenPosition = eventData.position;
                r.worldPosition = new Vector3(eventData.position.x, eventData.position.y, 0);
                resultAppendList.Add(r);
            }
        }

        // In drawing order: parents before children, earlier siblings before later ones.
        static void Collect(Transform t, List<Graphic> list)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            foreach (Graphic g in t.GetComponents<Graphic>())
                if (g.isActiveAndEnabled && g.raycastTarget)
                    list.Add(g);
            for (int i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), list);
        }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            Text t = rect.GetComponent<Text>();
            // Only a Text counts, and anything else falls back to the rect's width; Unity asks
            // every layout element on the object, Image included, and gives 0 when there is none.
            return t != null ? t.preferredWidth : rect.rect.width;
        }
    }
}
