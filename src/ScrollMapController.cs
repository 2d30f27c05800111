/*
 * Zooms the level map by two-finger pinch or double-click, keeping the zoom in
 * RuntimeGDK.runtime.mapScale and applying it to the wrapper's x and y scale. Start derives the
 * smallest allowed scale from the clip area and the map size, then MaxMap applies it. Update does
 * nothing while the title animation shows or another window is open. Otherwise it either steps
 * toward the double-click target or follows the pinch, and after each change it refreshes the
 * panel and keeps the drag panel within bounds.
 */
using UnityEngine;

public class ScrollMapController : MonoBehaviour {
    public Transform wrapper;
    public Transform mapObject;
    public Camera mapCamera;
    public LevelSelectWindow level;

    private  UIDragPanelContents dragPanel;
    private  UIPanel mainPanel;

    public GameObject target;

    public float stepPerSecond = 6f;

    private float lastDistance;

    /// <summary>
    /// Zoom limits; Start replaces MinScale, and every scale write is clamped to this range.
    /// </summary>
    float MaxScale = 1.4f;
    float MinScale = 1f;

    public bool doubleClickScale;
    public float scale;

    // Use this for initialization
    void Start()
    {
        dragPanel = gameObject.GetComponent<UIDragPanelContents>();
        mainPanel = dragPanel.draggablePanel.gameObject.GetComponent<UIPanel>();
        // MinScale is the shorter clip side divided by the smaller map scale; for example, a 640
        // by 960 clip range with a map scaled 800 by 1200 gives 640 / 800 = 0.8.
        float minMapScale = (mapObject.localScale.y < mapObject.localScale.x) ? mapObject.localScale.y : mapObject.localScale.x;
        float minClipSide = (mainPanel.clipRange.w < mainPanel.clipRange.z) ? mainPanel.clipRange.w : mainPanel.clipRange.z;
        MinScale = minClipSide / minMapScale;
        MaxMap();
    }

    // Update is called once per frame
    void Update()
    {
        // Destroy on a component takes effect after the current frame, so the rest of this Update
        // still runs once.
        if (RuntimeGDK.runtime != null && RuntimeGDK.runtime.isMustShowFirstSessionAnim)
        {
            Destroy(this);
        }

        if (MapAppearingAnim.runtime == null || MapAppearingAnim.runtime.isActive()) //если открывается анимашка
        {
            return;
        }

        if (MenuController.runtime == null || (MenuController.runtime.popupWindow != null && MenuController.runtime.popupWindow != LevelSelectWindow.runtime.transform)) //если есть другое меню кроме главного
        {
            return;
        }
        
        if (GameMenuController.runtime.CurrentWindows != null) //в окошках правил и ивентов тоже
        {
            return;
        }


        if (doubleClickScale)
        {
            // Moves 20 / stepPerSecond scale units per second toward the target, which is about
            // 3.3 per second with the default of 6.
            if (RuntimeGDK.runtime.mapScale < scale)
            {
                RuntimeGDK.runtime.mapScale += (20f / stepPerSecond) * Time.deltaTime;
                RuntimeGDK.runtime.mapScale = Mathf.Clamp(RuntimeGDK.runtime.mapScale, MinScale, MaxScale);
                wrapper.localScale = new Vector3(RuntimeGDK.runtime.mapScale, RuntimeGDK.runtime.mapScale, 1);
                mainPanel.Refresh();
                dragPanel.draggablePanel.RestrictWithinBounds(false);

                // Stepping stops only when the scale lands on MinScale or MaxScale, which are the
                // only targets OnDoubleClick sets.
                if (RuntimeGDK.runtime.mapScale == MinScale || RuntimeGDK.runtime.mapScale == MaxScale)
                {
                    doubleClickScale = false;
                }
            }
            else
            {
                RuntimeGDK.runtime.mapScale -= (20f / stepPerSecond) * Time.deltaTime;
                RuntimeGDK.runtime.mapScale = Mathf.Clamp(RuntimeGDK.runtime.mapScale, MinScale, MaxScale);
                wrapper.localScale = new Vector3(RuntimeGDK.runtime.mapScale, RuntimeGDK.runtime.mapScale, 1);
                mainPanel.Refresh();
                dragPanel.draggablePanel.RestrictWithinBounds(false);

                if (RuntimeGDK.runtime.mapScale == MinScale || RuntimeGDK.runtime.mapScale == MaxScale)
                {
                    doubleClickScale = false;
                }
            }
        }
        else
        {

            if (Input.touchCount == 0)
            {
                lastDistance = 0;
                dragPanel.enabled = true;
                return;
            }

            if (Input.touchCount != 2)
                return;

            Touch[] touches = Input.touches;

            // && binds before ||. This returns unless at least one touch has moved, and also
            // when both have ended.
            if (touches[0].phase != TouchPhase.Moved && touches[1].phase != TouchPhase.Moved || touches[0].phase
                == TouchPhase.Ended && touches[1].phase == TouchPhase.Ended)
            {
                lastDistance = 0;
                return;
            }

            // Dragging is off during a pinch so the map does not pan and zoom at once; it comes
            // back when no touches remain.
            dragPanel.enabled = false;

            float distance = Vector2.Distance(touches[0].position, touches[1].position);
            if (distance == lastDistance)
                return;

            // delta is the change in finger spacing since the last frame, taking positions minus
            // deltaPosition as the old spacing; for example, spacing from 200 to 230 pixels gives
            // 30, which with stepPerSecond 6 adds 5 times deltaTime to the scale.
            float d1 = (touches[1].position - touches[0].position).magnitude;
            float d2 = ((touches[1].position - touches[1].deltaPosition)
                        - (touches[0].position - touches[0].deltaPosition)).magnitude;
            float delta = d1 - d2;


            RuntimeGDK.runtime.mapScale += (delta / stepPerSecond) * Time.deltaTime;

            RuntimeGDK.runtime.mapScale = Mathf.Clamp(RuntimeGDK.runtime.mapScale, MinScale, MaxScale);
            wrapper.localScale = new Vector3(RuntimeGDK.runtime.mapScale, RuntimeGDK.runtime.mapScale, 1);

            // Midpoint of the two touches, converted to world space so the panel can centre on it.
            Vector3 position = new Vector3(touches[0].position.x + (touches[1].position.x - touches[0].position.x) / 2, touches[0].position.y + (touches[1].position.y - touches[0].position.y) / 2, 0);
            target.transform.position = mapCamera.ScreenToWorldPoint(position);
            level.centerOnObject(target.gameObject, 5, 0.1f);
            doubleClickScale = false;
            
            mainPanel.Refresh();
            dragPanel.draggablePanel.RestrictWithinBounds(false);
        }
    }

    /// <summary>
    /// Targets MinScale when the current scale is in the top tenth of the range, and MaxScale
    /// otherwise; for example, limits 0.8 and 1.4 give a threshold of 1.34.
    /// </summary>
    void OnDoubleClick()
    {
        Debug.Log("OnDoubleClick");
        scale = MaxScale;
        float zoomOutThreshold = MaxScale - (MaxScale - MinScale) * 0.1f;
        if (RuntimeGDK.runtime.mapScale > zoomOutThreshold)
        {
            Debug.Log("OnDoubleClick min");
            scale = MinScale;
        }
        else
        {
            Debug.Log("OnDoubleClick min");
            scale = MaxScale;
        }
        doubleClickScale = true;
    }

    private void MoveTo()
    {
    }

    /// <summary>
    /// Sets the zoom to MinScale, the smallest allowed scale, and applies it the same way as the
    /// other scale changes.
    /// </summary>
    public void MaxMap()
    {
        RuntimeGDK.runtime.mapScale = MinScale;
        RuntimeGDK.runtime.mapScale = Mathf.Clamp(RuntimeGDK.runtime.mapScale, MinScale, MaxScale);
        wrapper.localScale = new Vector3(RuntimeGDK.runtime.mapScale, RuntimeGDK.runtime.mapScale, 1);
        mainPanel.Refresh();
        dragPanel.draggablePanel.RestrictWithinBounds(false);
    }
}
