// Replacement of the NGUI 2 UI library: UICamera's touch events and the controls that react to them
// (button messages, image buttons, checkboxes, sliders, scroll bars, text inputs, popup lists).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Turns touches over UI colliders into OnPress, OnDrag, OnClick, OnDoubleClick and OnDrop messages.</summary>
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
        public float clickTime;
        public bool clickable = true;
    }

    static List<UICamera> list = new List<UICamera>();
    static Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();
    static int lastFrame = -1;

    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static int currentTouchID = -1;
    public static UICamera current;
    public static Camera currentCamera;
    public static RaycastHit lastHit;
    public static GameObject selectedObject;
    public static GameObject genericEventHandler;

    public LayerMask eventReceiverMask = -1;
    public float touchDragThreshold = 40;


    void Awake() { list.Add(this); }
    void OnDestroy() { list.Remove(this); }

    int Mask { get { return camera.cullingMask & eventReceiverMask; } }

    static IEnumerable<UICamera> Live() { return list.Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy && c.camera != null).OrderByDescending(c => c.camera.depth); }

    public static bool Raycast(Vector3 inPos, ref RaycastHit hit)
    {
        foreach (UICamera cam in Live())
        {
            RaycastHit h;
            if (Physics.Raycast(cam.camera.ScreenPointToRay(inPos), out h, float.PositiveInfinity, cam.Mask))
            {
                hit = h;
                current = cam;
                currentCamera = cam.camera;
                return true;
            }
        }
        return false;
    }

    public static bool Raycast(Vector2 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        return Raycast((Vector3)inPos, ref hit);
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        if (genericEventHandler != null && genericEventHandler != go) genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        if (lastFrame == Time.frameCount) return;
        lastFrame = Time.frameCount;
        current = this;
        currentCamera = camera;
        // Only Input.touches are read here. NGUI's UICamera also handles the mouse, keyboard and
        // controller and sends OnHover, which this stub never sends.
        foreach (Touch t in Input.touches) ProcessTouch(t);
    }

    void ProcessTouch(Touch t)
    {
        MouseOrTouch mt;
        if (!touches.TryGetValue(t.fingerId, out mt)) touches[t.fingerId] = mt = new MouseOrTouch();
        currentTouch = mt;
        currentTouchID = t.fingerId;
        mt.delta = t.deltaPosition;
        mt.pos = t.position;
        RaycastHit hit = new RaycastHit();
        mt.current = Raycast(t.position, ref hit) ? hit.collider.gameObject : null;
        lastHit = hit;
        if (t.phase == TouchPhase.Began)
        {
            mt.totalDelta = Vector2.zero;
            mt.clickable = true;
            mt.pressed = mt.current;
            if (mt.pressed != null)
            {
                Notify(mt.pressed, "OnPress", true);
                // selectedObject is replaced without sending OnSelect(false) to the object
                // selected before. NGUI's selectedObject setter notifies that object.
                selectedObject = mt.pressed;
                Notify(mt.pressed, "OnSelect", true);
            }
        }
        else if (t.phase == TouchPhase.Moved && mt.pressed != null)
        {
            mt.totalDelta += mt.delta;
            if (mt.totalDelta.magnitude > touchDragThreshold) mt.clickable = false;
            Notify(mt.pressed, "OnDrag", mt.delta);
        }
        else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
        {
            if (mt.pressed != null)
            {
                Notify(mt.pressed, "OnPress", false);
                if (mt.pressed == mt.current && mt.clickable && t.phase == TouchPhase.Ended)
                {
                    Notify(mt.pressed, "OnClick", null);
                    if (mt.clickTime + 0.25f > Time.realtimeSinceStartup) Notify(mt.pressed, "OnDoubleClick", null);
                    mt.clickTime = Time.realtimeSinceStartup;
                }
                else if (mt.current != null) Notify(mt.current, "OnDrop", mt.pressed);
            }
            mt.pressed = null;
        }
        currentTouchID = -1;
    }
}

/// <summary>Forwards the chosen events of its object to target.</summary>
public class UIForwardEvents : MonoBehaviour
{
    public GameObject target;
    public bool onPress;
    public bool onDrag;

    void OnPress(bool pressed) { if (enabled && onPress && target != null) target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver); }
    void OnDrag(Vector2 delta) { if (enabled && onDrag && target != null) target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver); }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }
}

/// <summary>Sends functionName to target (or its own object), with its own GameObject as the argument.</summary>
public class UIButtonMessage : MonoBehaviour
{
    /// <summary>
    /// OnMouseOver and OnMouseOut never fire in this stub because it has no OnHover handler. NGUI's
    /// UIButtonMessage sends on hover for those triggers.
    /// </summary>
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
    void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

    void OnPress(bool isPressed)
    {
        if (enabled && (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)) Send();
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject t = target != null ? target : gameObject;
        if (includeChildren)
            foreach (Transform c in t.GetComponentsInChildren<Transform>()) c.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        else
            t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>Plays the tweens of tweenTarget on click.</summary>
public class UIButtonTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public int tweenGroup;
    public bool resetOnPlay;
    public bool includeChildren;
    public bool playOnClick = true;

    void OnClick() { if (enabled && playOnClick) Play(true); }

    public void Play(bool forward)
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        UITweener[] tws = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
        foreach (UITweener tw in tws)
        {
            if (tw.tweenGroup != tweenGroup) continue;
            if (resetOnPlay) tw.Reset();
            tw.Play(forward);
        }
    }
}

public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    /// <summary>
    /// hoverSprite is never shown here because this stub has no OnHover. NGUI's UIImageButton
    /// switches to it while the pointer hovers.
    /// </summary>
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    public bool isEnabled
    {
        get { Collider c = collider; return c != null && c.enabled; }
        set { Collider c = collider; if (c != null) c.enabled = value; UpdateImage(); }
    }

    void OnEnable() { UpdateImage(); }

    void UpdateImage()
    {
        if (target == null) target = GetComponentInChildren<UISprite>();
        if (target != null) target.spriteName = isEnabled || collider == null ? normalSprite : disabledSprite;
    }

    void OnPress(bool pressed)
    {
        if (target != null && enabled) target.spriteName = pressed ? pressedSprite : normalSprite;
    }
}

/// <summary>Toggles on click; in a radio group the others are cleared. Sends functionName(bool) to eventReceiver.</summary>
public class UICheckbox : MonoBehaviour
{
    public static UICheckbox current;

    public UISprite checkSprite;
    public bool startsChecked = true;
    public Transform radioButtonRoot;
    public bool optionCanBeNone;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";
    bool mChecked = true;
    bool mStarted;

    public bool isChecked { get { return mChecked; } set { if (!mStarted) startsChecked = value; Set(value); } }

    void Start()
    {
        mStarted = true;
        mChecked = !startsChecked;
        Set(startsChecked);
    }

    void OnClick() { if (enabled) isChecked = !isChecked; }

    void Set(bool state)
    {
        if (!mStarted)
        {
            mChecked = state;
            startsChecked = state;
            if (checkSprite != null) checkSprite.alpha = state ? 1 : 0;
            return;
        }
        if (mChecked == state) return;
        if (radioButtonRoot != null && !state && !optionCanBeNone) return;
        if (radioButtonRoot != null && state)
            foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
        mChecked = state;
        if (checkSprite != null) checkSprite.alpha = state ? 1 : 0;
        current = this;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
        current = null;
    }
}

/// <summary>A value 0..1 set by dragging along the foreground's local x axis (fullSize.x long). Sends functionName(float).</summary>
public class UISlider : MonoBehaviour
{
    public Transform foreground;
    public Transform thumb;
    public Vector2 fullSize = new Vector2(100, 20);
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    public int numberOfSteps;
    [SerializeField] float rawValue = 1;

    public float sliderValue { get { return rawValue; } set { Set(value); } }

    void Start() { Set(rawValue, true); }

    void Set(float value, bool force = false)
    {
        value = Mathf.Clamp01(value);
        if (numberOfSteps > 1) value = Mathf.Round(value * (numberOfSteps - 1)) / (numberOfSteps - 1);
        if (!force && Mathf.Approximately(value, rawValue)) return;
        rawValue = value;
        if (foreground != null) foreground.localScale = new Vector3(fullSize.x * value, foreground.localScale.y, foreground.localScale.z);
        if (thumb != null && foreground != null) thumb.position = foreground.TransformPoint(new Vector3(value, 0, 0));
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName) && Application.isPlaying)
            eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
    }

    void OnPress(bool pressed) { if (pressed) UpdateDrag(); }
    void OnDrag(Vector2 delta) { UpdateDrag(); }

    void UpdateDrag()
    {
        if (foreground == null || UICamera.currentCamera == null) return;
        Vector3 world = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        Transform start = foreground.parent != null ? foreground.parent : foreground;
        Vector3 local = start.InverseTransformPoint(world) - foreground.localPosition;
        // Only the local x axis is read, and there is no direction setting. NGUI's slider can also
        // run vertically.
        sliderValue = local.x / fullSize.x;
    }
}

/// <summary>
/// This stub draws no bar and reacts to no press or drag: scrollValue only clamps and calls
/// onChange, and mSize is stored but never read. NGUI's scroll bar moves its foreground sprite and
/// can be dragged.
/// </summary>
public class UIScrollBar : MonoBehaviour
{
    public delegate void OnScrollBarChange(UIScrollBar sb);

    public OnScrollBarChange onChange;
    [SerializeField] float mScroll;
    [SerializeField] float mSize = 1;

    public float scrollValue
    {
        get { return mScroll; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mScroll) return;
            mScroll = v;
            if (onChange != null) onChange(this);
        }
    }

}

/// <summary>A text field. The start types into it: the text changes, OnInputChanged(UIInput) and then functionName(text) go to eventReceiver.</summary>
public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public UILabel label;
    public int maxChars;
    public GameObject eventReceiver;
    public string functionName = "OnSubmit";
    [SerializeField] string mText = "";
    string mDefaultText = "";

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
            if (label != null) label.text = mText.Length > 0 ? mText : mDefaultText;
        }
    }

    public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; if (label != null && mText.Length == 0) label.text = mDefaultText; } }

    public bool selected { get { return UICamera.selectedObject == gameObject; } set { UICamera.selectedObject = value ? gameObject : null; } }

    /// <summary>What the on-screen keyboard does when the player types a line and presses Enter.</summary>
    public void Type(string newText)
    {
        text = newText;
        GameObject target = eventReceiver != null ? eventReceiver : gameObject;
        target.SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
        current = this;
        if (!string.IsNullOrEmpty(functionName)) target.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
        current = null;
    }
}

/// <summary>A click opens the list: one child object per item, named by its text; a click on an item selects it.</summary>
public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public UILabel textLabel;
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    [SerializeField] string mSelectedItem = "";
    GameObject mChild;

    public bool isOpen { get { return mChild != null; } }

    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (textLabel != null) textLabel.text = value;
            current = this;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
            current = null;
        }
    }

    /// <summary>
    /// Items are bare labels with box colliders and have no background, highlight or atlas sprites.
    /// NGUI's popup list builds a styled drop-down.
    /// </summary>
    void OnClick()
    {
        if (!enabled) return;
        if (isOpen) { Close(); return; }
        mChild = new GameObject("Drop-down List");
        mChild.layer = gameObject.layer;
        mChild.transform.parent = transform;
        mChild.transform.localPosition = Vector3.zero;
        foreach (string item in items)
        {
            GameObject go = new GameObject(item);
            go.layer = gameObject.layer;
            go.transform.parent = mChild.transform;
            go.AddComponent<UILabel>().text = item;
            go.AddComponent<BoxCollider>();
            string chosen = item;
            UIEventListener.Get(go).onClick = g => { selection = chosen; Close(); };
        }
    }

    void Close()
    {
        if (mChild != null) Destroy(mChild);
        mChild = null;
    }
}
