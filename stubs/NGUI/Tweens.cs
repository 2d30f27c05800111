// Replacement of the NGUI 2 UI library: tweens. They run in real time by default (ignoreTimeScale),
// so menus animate while the game is paused.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1;
    public int tweenGroup;
    public GameObject eventReceiver;
    public string callWhenFinished;
    public OnFinished onFinished;

    bool mStarted;
    float mStartTime;
    float mAmountPerDelta = 1;
    float mFactor;

    public float factor { get { return mFactor; } }
    public float amountPerDelta { get { return mAmountPerDelta; } }

    float Now { get { return ignoreTimeScale ? Time.realtimeSinceStartup : Time.time; } }

    void Start() { Update(); }

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Now + delay;
        }
        if (Now < mStartTime) return;
        float step = duration > 0 ? 1 / duration : 1000;
        mFactor += Math.Sign(mAmountPerDelta) * step * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1) mFactor -= (float)Math.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1) { mFactor = 1 - (mFactor - 1); mAmountPerDelta = -Math.Abs(mAmountPerDelta); }
            else if (mFactor < 0) { mFactor = -mFactor; mAmountPerDelta = Math.Abs(mAmountPerDelta); }
        }
        if (style == Style.Once && (mFactor > 1 || mFactor < 0))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            if (onFinished != null) onFinished(this);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            if (mFactor == 1 && mAmountPerDelta > 0 || mFactor == 0 && mAmountPerDelta < 0) enabled = false;
        }
        else Sample(mFactor, false);
    }

    public void Sample(float f, bool isFinished)
    {
        float val = Mathf.Clamp01(f);
        // BounceIn and BounceOut fall through here as linear. NGUI's tweener applies a bounce
        // curve for them.
        if (method == Method.EaseIn) val = 1 - Mathf.Sin(0.5f * Mathf.PI * (1 - val));
        else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
        else if (method == Method.EaseInOut) val = val - Mathf.Sin(val * 2 * Mathf.PI) / (2 * Mathf.PI);
        OnUpdate(val, isFinished);
    }

    public void Play(bool forward)
    {
        mAmountPerDelta = Math.Abs(mAmountPerDelta) * (forward ? 1 : -1);
        enabled = true;
    }

    public void Reset()
    {
        mStarted = false;
        mFactor = mAmountPerDelta < 0 ? 1 : 0;
        Sample(mFactor, false);
    }

    public void Toggle()
    {
        if (mFactor > 0) mAmountPerDelta = -amountPerDelta; else mAmountPerDelta = Math.Abs(amountPerDelta);
        enabled = true;
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0;
        comp.mAmountPerDelta = Math.Abs(comp.mAmountPerDelta);
        comp.style = Style.Once;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.onFinished = null;
        comp.enabled = true;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1;
    public float to = 1;

    public float alpha
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) return w.alpha;
            UIPanel p = GetComponent<UIPanel>();
            return p != null ? p.alpha : 1;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) w.alpha = value;
            UIPanel p = GetComponent<UIPanel>();
            if (p != null) p.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { position = from * (1 - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1 - factor) + to * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.scale;
        comp.to = scale;
        return comp;
    }
}
