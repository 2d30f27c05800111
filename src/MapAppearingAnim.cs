/*
 * Plays the transition between the title screen and the level map, in either direction. playAnim
 * calls Reset to snap every element to the start state for that direction, then Update advances
 * _counter each frame. During time_alphaDissapearing it fades the backdrop, logo and play button
 * and scales the logo and button, during time_mapZoomIn it scales the map wrapper, and throughout
 * it moves each anchor's offset. When everything has finished, Update calls Reset with the
 * opposite direction, which stops playback and leaves the end state on screen.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class MapAppearingAnim : MonoBehaviour
{
    public static MapAppearingAnim runtime;

    public UISprite sprite_alpha;

    public GameObject go_logo;
    public GameObject go_playBtn;

    public BoxCollider mainWindowCollider;

    public GameObject go_mapWrapper;

    public float mapWrapperZoomInScale;
    public Vector3 mapWrapperZoomInPosition;

    public GameObject go_mapCenterOnPoint;

    public List<AnchorWithChangingOffset> anchors;

    public bool isPlaying;
    public float time_alphaDissapearing;
    public float time_mapZoomIn;
    public float mainWindowScaleUpCoeff;

    private float _counter;
    /// <summary>
    /// True when playing from the map back to the title; it flips every sign in Update and decides
    /// which offset each anchor starts from.
    /// </summary>
    private bool isBackwards;

    [Serializable]
    public class AnchorWithChangingOffset
    {
        public UIAnchor anchor;
        public Vector2 fromOffset;
        public Vector2 toOffset;
        public float startTime;
        public float duration;

        private Vector2 startOffset;
        private Vector2 endOffset;

        /// <summary>
        /// Backwards playback swaps the two offsets, so the same schedule runs from toOffset to
        /// fromOffset, and the anchor jumps to its start offset at once.
        /// </summary>
        public void init(bool backwards = false)
        {
            if (!backwards)
            {
                startOffset = fromOffset;
                endOffset = toOffset;
            }
            else
            {
                startOffset = toOffset;
                endOffset = fromOffset;
            }
            anchor.relativeOffset = startOffset;
        }

        /// <summary>
        /// Linear interpolation over startTime to startTime + duration: before the window the
        /// offset is left alone, and after it the offset snaps to the end. For example, startTime
        /// 0.5, duration 1 and passedTime 1 gives the halfway point, and a duration of 0 snaps to
        /// the end as soon as passedTime passes startTime.
        /// </summary>
        public void update(float passedTime)
        {
            if (passedTime > startTime)
            {
                if (passedTime <= startTime + duration)
                {
                    anchor.relativeOffset = new Vector2(startOffset.x + (passedTime - startTime) / duration * (-startOffset.x + endOffset.x), startOffset.y + (passedTime - startTime) / duration * (-startOffset.y + endOffset.y));
                }
                else
                {
                    anchor.relativeOffset = endOffset;
                }
            }
        }

        public bool isEnded(float passedTime)
        {
            return passedTime > startTime + duration;
        }
    }

    // Use this for initialization
    void Awake()
    {
        runtime = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlaying)
        {
            _counter += Time.deltaTime;

            if (_counter < time_alphaDissapearing)
            {
                sprite_alpha.alpha = Mathf.Max(0f, sprite_alpha.alpha + Time.deltaTime / time_alphaDissapearing * (isBackwards ? 1f : -1f));
                go_logo.GetComponentsInChildren<UIWidget>(true).ToList().ForEach(a => a.alpha = Mathf.Max(0f, a.alpha + Time.deltaTime / time_alphaDissapearing * (isBackwards ? 1f : -1f)));
                go_playBtn.GetComponentsInChildren<UIWidget>(true).ToList().ForEach(a => a.alpha = Mathf.Max(0f, a.alpha + Time.deltaTime / time_alphaDissapearing * (isBackwards ? 1f : -1f)));
                
                // The step is divided by time_mapZoomIn, so over this phase the total change is
                // (mainWindowScaleUpCoeff - 1) times time_alphaDissapearing / time_mapZoomIn; for
                // example, a coefficient of 1.5 with durations 0.5 and 1 grows the logo from 1 to
                // about 1.25.
                float scaleChange = (mainWindowScaleUpCoeff - 1f) * Time.deltaTime / time_mapZoomIn * (isBackwards ? -1f : 1f);
                
                go_logo.transform.localScale = Vector3.one * (go_logo.transform.localScale.x + scaleChange);
                go_playBtn.transform.localScale = Vector3.one * (go_playBtn.transform.localScale.x + scaleChange);
            }

            if (_counter < time_mapZoomIn)
            {
                // Each frame moves a fixed fraction of the gap between the zoomed-in scale and
                // RuntimeGDK.runtime.mapScale, so the wrapper crosses that gap in about
                // time_mapZoomIn seconds.
                float scaleChange = (mapWrapperZoomInScale - RuntimeGDK.runtime.mapScale) * Time.deltaTime / time_mapZoomIn  * (isBackwards ? 1f : -1f);
                Vector3 newScale = Vector3.one * (go_mapWrapper.transform.localScale.x + scaleChange);
                newScale.z = 1f;
                go_mapWrapper.transform.localScale = newScale;

                try
                {
                    LevelSelectWindow.runtime.panelWithClip.gameObject.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
                }
                catch (Exception) {}

                LevelSelectWindow.runtime.panelWithClip.clipRange = LevelSelectWindow.runtime.panelWithClip.clipRange;
            }

            anchors.ForEach(a => a.update(_counter));

            if (_counter > time_mapZoomIn && _counter > time_alphaDissapearing && anchors.All(a => a.isEnded(_counter)))
            {
                Reset(!isBackwards, false);
                // Reset has just flipped isBackwards, so this runs when forward playback (title
                // into map) finishes, and it centres the map on the current level.
                if (isBackwards)
                {
                    LevelSelectWindow.runtime.centerOnCurLevelButton(1f);
                }
            }
        }
    }

    /// <summary>
    /// Reset disables the collider for backwards playback, so enabling it here keeps it on during
    /// either direction.
    /// </summary>
    public void playAnim(bool backwards = false)
    {
        Reset(backwards);
        isPlaying = true;

        mainWindowCollider.enabled = true;

        if (isBackwards)
        {
            MenuController.runtime.OpenWindow(MenuController.MENU_ID.LEVEL_SELECT);
        }
    }

    public bool isActive()
    {
        return sprite_alpha.alpha != 0f;
    }

    public void Reset(bool backwards = false, bool centerOnChild = true)
    {
        isPlaying = false;
        _counter = 0f;
        isBackwards = backwards;

        mainWindowCollider.enabled = !isBackwards;

        if (isBackwards)
        {
            if (MenuController.runtime.popupWindow == transform)
            {
                MenuController.runtime.CloseWindow(MenuController.runtime.popupWindow);
            }
        }
        
        if (isBackwards)
        {
            sprite_alpha.alpha = 0f;
            go_logo.GetComponentsInChildren<UIWidget>(true).ToList().ForEach(a => a.alpha = 0f);
            go_playBtn.GetComponentsInChildren<UIWidget>(true).ToList().ForEach(a => a.alpha = 0f);
            go_playBtn.GetComponentsInChildren<Collider>(true).ToList().ForEach(a => a.enabled = false);

            go_playBtn.transform.localScale = Vector3.one * mainWindowScaleUpCoeff;
            go_logo.transform.localScale = Vector3.one * mainWindowScaleUpCoeff;
            
            go_mapWrapper.transform.localScale = new Vector3(RuntimeGDK.runtime.mapScale, RuntimeGDK.runtime.mapScale, 1f);

            if (centerOnChild)
            {
                LevelSelectWindow.runtime.centerOnObject(go_mapCenterOnPoint, 1f, 0.1f);
            }
        }
        else
        {
            sprite_alpha.alpha = 1f;
            go_logo.GetComponentsInChildren<UIWidget>(true).ToList().ForEach(a => a.alpha = 1f);
            go_playBtn.GetComponentsInChildren<UIWidget>(true).ToList().ForEach(a => a.alpha = 1f);
            go_playBtn.GetComponentsInChildren<Collider>(true).ToList().ForEach(a => a.enabled = true);

            go_playBtn.transform.localScale = Vector3.one;
            go_logo.transform.localScale = Vector3.one;

            go_mapWrapper.transform.localScale = Vector3.one * mapWrapperZoomInScale;
        }

        anchors.ForEach(a => a.init(backwards));
    }

    /// <summary>
    /// Clears the static reference only if it still points at this instance, so a newer instance
    /// stays registered.
    /// </summary>
    void OnDestroy()
    {
        if (runtime == this)
        {
            runtime = null;
        }
    }


}
