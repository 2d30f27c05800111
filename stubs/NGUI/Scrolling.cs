// Replacement of the NGUI 2 UI library: draggable clipped panels, springs, centring and grids.
// Widget sizes are their local scale, as in NGUI 2.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Moves a clipped panel's content by drags, keeping its clip range fixed on screen.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    public Vector3 scale = Vector3.one;
    public bool restrictWithinPanel = true;
    public UIScrollBar horizontalScrollBar;
    public UIScrollBar verticalScrollBar;
    public OnDragFinished onDragFinished;

    UIPanel mPanel;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

    /// <summary>Bounds of the child widgets in the panel's local space.</summary>
    public bool ContentBounds(out Vector3 min, out Vector3 max)
    {
        min = Vector3.one * float.MaxValue;
        max = Vector3.one * float.MinValue;
        bool any = false;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            Vector3 c = transform.InverseTransformPoint(w.transform.position);
            // Each widget is taken as a box centred on its transform, whatever its pivot. NGUI
            // computes these bounds from each widget's pivot and drawn size.
            Vector3 half = Vector3.Scale(w.transform.lossyScale, new Vector3(1 / transform.lossyScale.x, 1 / transform.lossyScale.y, 1)) / 2;
            half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), 0);
            min = Vector3.Min(min, c - half);
            max = Vector3.Max(max, c + half);
            any = true;
        }
        return any;
    }

    /// <summary>Moves the content (and the clip range with it, the other way) by a local offset.</summary>
    public void MoveRelative(Vector3 offset)
    {
        transform.localPosition += offset;
        Vector4 cr = panel.clipRange;
        cr.x -= offset.x;
        cr.y -= offset.y;
        panel.clipRange = cr;
        UpdateScrollbars();
    }

    public bool RestrictWithinBounds(bool instant)
    {
        Vector3 min, max;
        if (panel.clipping == UIDrawCall.Clipping.None || !ContentBounds(out min, out max)) return false;
        Vector4 cr = panel.clipRange;
        Vector3 offset = Vector3.zero;
        for (int i = 0; i < 2; i++)
        {
            float centre = i == 0 ? cr.x : cr.y, half = (i == 0 ? cr.z : cr.w) / 2;
            if (max[i] - min[i] <= half * 2) offset[i] = centre - (min[i] + max[i]) / 2;
            else if (min[i] > centre - half) offset[i] = centre - half - min[i];
            else if (max[i] < centre + half) offset[i] = centre + half - max[i];
            offset[i] *= scale[i] != 0 ? 1 : 0;
        }
        if (offset.sqrMagnitude < 0.01f) return false;
        if (instant) MoveRelative(Vector3.Scale(offset, transform.localScale));
        else SpringPanel.Begin(gameObject, transform.localPosition + Vector3.Scale(offset, transform.localScale), 13);
        return true;
    }

    public void ResetPosition()
    {
        Vector3 min, max;
        if (!ContentBounds(out min, out max)) return;
        Vector4 cr = panel.clipRange;
        Vector3 offset = new Vector3(scale.x != 0 ? cr.x - cr.z / 2 - min.x : 0, scale.y != 0 ? cr.y + cr.w / 2 - max.y : 0, 0);
        MoveRelative(Vector3.Scale(offset, transform.localScale));
    }

    public void UpdateScrollbars()
    {
        Vector3 min, max;
        if (!ContentBounds(out min, out max)) return;
        Vector4 cr = panel.clipRange;
        // Only the value is set here: the bar size is never updated, and a bar is left as it was
        // when the content fits. NGUI's panel also sets each bar's barSize to the visible
        // fraction.
        if (horizontalScrollBar != null && max.x - min.x > cr.z)
            horizontalScrollBar.scrollValue = (cr.x - cr.z / 2 - min.x) / (max.x - min.x - cr.z);
        if (verticalScrollBar != null && max.y - min.y > cr.w)
            verticalScrollBar.scrollValue = (max.y - cr.y - cr.w / 2) / (max.y - min.y - cr.w);
    }

    public void Press(bool pressed)
    {
        if (!enabled || pressed) return;
        if (restrictWithinPanel) RestrictWithinBounds(false);
        if (onDragFinished != null) onDragFinished();
    }

    /// <summary>
    /// There is no momentum: the content stops when the touch is released and only springs back
    /// within bounds. NGUI's draggable panel keeps sliding after a drag.
    /// </summary>
    public void Drag(Vector2 delta)
    {
        if (!enabled || UICamera.currentCamera == null) return;
        Camera cam = UICamera.currentCamera;
        Vector3 a = transform.parent == null ? cam.ScreenToWorldPoint(Vector3.zero) : transform.parent.InverseTransformPoint(cam.ScreenToWorldPoint(Vector3.zero));
        Vector3 b = transform.parent == null ? cam.ScreenToWorldPoint(delta) : transform.parent.InverseTransformPoint(cam.ScreenToWorldPoint(delta));
        Vector3 offset = Vector3.Scale(b - a, scale);
        offset.z = 0;
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
        MoveRelative(offset);
    }
}

/// <summary>Forwards presses and drags on content to its draggable panel.</summary>
public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;

    void Start() { if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject); }
    void OnPress(bool pressed) { if (enabled && draggablePanel != null) draggablePanel.Press(pressed); }
    void OnDrag(Vector2 delta) { if (enabled && draggablePanel != null) draggablePanel.Drag(delta); }
}

/// <summary>Springs a panel's local position to a target, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target;
    public float strength = 10;
    public OnFinished onFinished;
    UIDraggablePanel mDrag;

    void Update()
    {
        float delta = Time.unscaledDeltaTime;
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1 - (float)Math.Exp(-strength * delta));
        if ((after - target).magnitude < 0.5f) after = target;
        if (mDrag == null) mDrag = GetComponent<UIDraggablePanel>();
        if (mDrag != null) mDrag.MoveRelative(after - before); else transform.localPosition = after;
        if (after == target)
        {
            enabled = false;
            if (onFinished != null) onFinished();
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>Centres the draggable panel on the child nearest to the clip centre when a drag ends.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public SpringPanel.OnFinished onFinished;
    public float springStrength = 8;
    UIDraggablePanel mDrag;
    GameObject mCenteredObject;


    void OnEnable() { Recenter(); }

    void OnDragFinished() { if (enabled) Recenter(); }

    public void Recenter()
    {
        if (mDrag == null)
        {
            mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            if (mDrag == null) return;
            mDrag.onDragFinished = OnDragFinished;
        }
        Vector4 cr = mDrag.panel.clipRange;
        Vector3 centre = mDrag.transform.TransformPoint(new Vector3(cr.x, cr.y, 0));
        Transform closest = null;
        float best = float.MaxValue;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (t.position - centre).sqrMagnitude;
            if (d < best) { best = d; closest = t; }
        }
        mCenteredObject = closest == null ? null : closest.gameObject;
        if (closest == null) return;
        Vector3 offset = mDrag.transform.InverseTransformPoint(closest.position) - new Vector3(cr.x, cr.y, 0);
        offset = Vector3.Scale(offset, mDrag.scale);
        offset.z = 0;
        SpringPanel.Begin(mDrag.gameObject, mDrag.transform.localPosition - Vector3.Scale(offset, mDrag.transform.localScale), springStrength).onFinished = onFinished;
    }
}

/// <summary>Lays out its active children in cells, sorted by name when asked.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200;
    public float cellHeight = 200;
    public bool sorted;
    public bool hideInactive = true;
    public bool repositionNow;

    void Start() { Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
        if (sorted) children = children.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null) drag.UpdateScrollbars();
    }
}
