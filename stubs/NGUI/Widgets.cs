// Replacement of the NGUI 2 UI library (global namespace, as NGUI has it): widgets, panels, the UI
// root and localisation. Only the members the game calls; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;

    public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

    /// <summary>
    /// Both are empty here because nothing is drawn; in NGUI, MarkAsChanged has the widget's
    /// geometry rebuilt and MakePixelPerfect resizes the widget to the pixel size of its sprite or
    /// text.
    /// </summary>
    public virtual void MarkAsChanged() { }
    public virtual void MakePixelPerfect() { }
}

/// <summary>
/// Empty, unlike NGUI's font and atlas, which carry the glyph and sprite data; here they serve only
/// as references held by labels and sprites.
/// </summary>
public class UIFont : MonoBehaviour { }
public class UIAtlas : MonoBehaviour { }

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    [SerializeField] string mText = "";
    public UIFont font;
    public Effect effectStyle;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;

    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    [SerializeField] string mSpriteName = "";

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
}

public class UIFilledSprite : UISprite
{
    [SerializeField] float mFillAmount = 1;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UIDrawCall
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

/// <summary>A clipping area (clipRange: centre x, y and size z, w in local units).</summary>
public class UIPanel : MonoBehaviour
{
    public UIDrawCall.Clipping clipping;
    [SerializeField] Vector4 mClipRange;
    public float alpha = 1;

    public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

    /// <summary>
    /// Empty here, whereas NGUI's panel rebuilds its draw calls on Refresh.
    /// </summary>
    public void Refresh() { }

    public bool IsVisible(Vector3 worldPos)
    {
        if (clipping == UIDrawCall.Clipping.None) return true;
        Vector3 p = transform.InverseTransformPoint(worldPos);
        return Mathf.Abs(p.x - mClipRange.x) <= mClipRange.z / 2 && Mathf.Abs(p.y - mClipRange.y) <= mClipRange.w / 2;
    }
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    void Awake() { list.Add(this); }
    void OnDestroy() { list.Remove(this); }

    /// <summary>Sends the message to every object under every UI root.</summary>
    public static void Broadcast(string funcName, object param)
    {
        foreach (UIRoot root in list.ToList())
            if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
    public Vector2 relativeOffset;
}

/// <summary>Language files are "key = value" lines in a TextAsset named after the language.</summary>
public class Localization : MonoBehaviour
{
    static Localization mInst;

    public string startingLanguage = "English";
    public TextAsset[] languages;
    Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    string mLanguage;

    public static Localization instance
    {
        get
        {
            if (mInst == null)
            {
                mInst = FindObjectOfType(typeof(Localization)) as Localization;
                if (mInst == null)
                {
                    GameObject go = new GameObject("_Localization");
                    DontDestroyOnLoad(go);
                    mInst = go.AddComponent<Localization>();
                }
            }
            return mInst;
        }
    }

    void Awake()
    {
        if (mInst == null)
        {
            mInst = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (mInst != this)
        {
            Destroy(gameObject);
            return;
        }
        // The game keeps the player's choice under "GameLanguage" (ChangeLanguageController).
        currentLanguage = PlayerPrefs.GetString("GameLanguage", startingLanguage);
    }

    void OnDestroy() { if (mInst == this) mInst = null; }

    public string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            if (mLanguage == value) return;
            TextAsset asset = languages == null ? null : languages.FirstOrDefault(l => l != null && l.name == value);
            if (asset == null) asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
            if (asset == null) return;
            mLanguage = value;
            mDictionary = new Dictionary<string, string>();
            foreach (string line in asset.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("//")) mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
            UIRoot.Broadcast("OnLocalize", this);
        }
    }

    public string Get(string key)
    {
        string val;
        return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
    }

    public static string Localize(string key) { return instance != null ? instance.Get(key) : key; }
}

/// <summary>Puts the localised text of key on the label (or sprite name) of its object.</summary>
public class UILocalize : MonoBehaviour
{
    public string key;
    string mLanguage;
    bool mStarted;

    void OnLocalize(Localization loc)
    {
        if (mLanguage != loc.currentLanguage) Localize();
    }

    void OnEnable() { if (mStarted && Localization.instance != null) Localize(); }

    void Start()
    {
        mStarted = true;
        if (Localization.instance != null) Localize();
    }

    public void Localize()
    {
        Localization loc = Localization.instance;
        UILabel lbl = GetComponent<UILabel>();
        UISprite sp = GetComponent<UISprite>();
        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
        string val = string.IsNullOrEmpty(key) ? "" : loc.Get(key);
        if (lbl != null) lbl.text = val;
        else if (sp != null) sp.spriteName = val;
        mLanguage = loc.currentLanguage;
    }
}

public static class NGUITools
{
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : go.transform.GetComponentInParent<T>();
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}
