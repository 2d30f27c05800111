/*
 * Reads up to three touches each frame, copies them into parallel lists indexed by touch order,
 * and raises one event per touch according to its phase. Subscribers can read both the event args
 * and these public lists. A Began touch over the UI, per UICamera.Raycast, raises neither begin
 * event. An Ended touch also raises event_touchEnded_nonMoved when no Moved phase was seen for its
 * finger. Static helpers find the touchable objects under a screen point, trying heroes before
 * cells.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SingleTouchController : MonoBehaviour {
  /// <summary>
  /// obj holds every hit on the first layer that was hit, or null; id is the touch's index this
  /// frame, not its fingerId.
  /// </summary>
  public delegate void ObjectTouchEventHandler(SingleTouchController sender, ITouchableObject[] obj, TouchPhase touchPhase, int id);
  public delegate void SingleTouchEventHandler(SingleTouchController sender, SingleTouchEventArgs e);

  public event SingleTouchEventHandler event_touchBegin;
  public event SingleTouchEventHandler event_touchEnded;
  public event SingleTouchEventHandler event_touchEnded_nonMoved;
  public event SingleTouchEventHandler event_touchMoved;
  public event SingleTouchEventHandler event_touchStationary;

  public event ObjectTouchEventHandler event_objectTouch;

  public List<Vector2> beginTouchPos {get; private set;}
  public List<Vector2> curTouchPos {get; private set;}
  public List<Vector2> delta {get; private set;}
  public List<TouchPhase> curTouchPhase {get; private set;}
  public Dictionary<int, bool> wasMoved {get; private set;}
  /// <summary>
  /// Capped at 3, so any touches past the third are ignored.
  /// </summary>
  public int touchCount = 0;

  private string boxContent = string.Empty;

  /// <summary>
  /// Set in both Awake and Start; OnDestroy clears it without checking which instance is
  /// registered.
  /// </summary>
  public static SingleTouchController runtime;
	// Use this for initialization
	
  void Awake () {
    runtime = this;
  }

  void OnDestroy() {
    runtime = null;
  }

  void Start () {
    runtime = this;
    beginTouchPos = new List<Vector2>();
    curTouchPos = new List<Vector2>();
    curTouchPhase = new List<TouchPhase>();
    delta = new List<Vector2>();
    wasMoved = new Dictionary<int, bool>();
    touchCount = 0;
  }
	// Update is called once per frame

  void Update () {
    // With no touches the lists keep last frame's contents, but touchCount 0 stops any event from
    // firing.
    if (Input.touchCount > 0) {
      touchCount = Input.touchCount;

      if (touchCount > 3) {
        touchCount = 3;
      }

      curTouchPhase.Clear();
      curTouchPos.Clear();
      beginTouchPos.Clear();
      delta.Clear();
      boxContent = string.Empty;
      
      for (int i = 0; i < touchCount; ++i) {
        Touch touch = Input.GetTouch(i);
        boxContent += touch.fingerId;

        curTouchPos.Add(touch.position);
        curTouchPhase.Add(touch.phase);
        // Holds the start position only on the Began frame; for later phases the slot stays (0,
        // 0).
        beginTouchPos.Add(new Vector2(0, 0));

        if (touch.phase == TouchPhase.Began) {
          beginTouchPos[i] = touch.position;
        }

        delta.Add(touch.deltaPosition);
      }
    } else {
      touchCount = 0;
    }

    // Iterates from the last touch down. wasMoved is keyed by the touch's fingerId, which stays the
    // same while the finger is down; its entry is added on Began and removed on Ended or Canceled.
    for (int i = touchCount - 1; i >= 0; --i) {
      int fingerId = Input.GetTouch(i).fingerId;
      // Canceled touches raise no events.
      if (curTouchPhase[i] == TouchPhase.Canceled) {
        wasMoved.Remove(fingerId);
        continue;
      }

      // Built before the phase switch, so this touch's event uses one args snapshot.
      SingleTouchEventArgs args = new SingleTouchEventArgs(curTouchPos[i], beginTouchPos[i], curTouchPhase[i], delta[i], i);

      switch (curTouchPhase[i]) {
        case TouchPhase.Began:
          // Recorded before the UI check, so a touch that starts over the UI still has an entry
          // for its Ended phase.
          wasMoved[fingerId] = false;
          {
            RaycastHit hit = new RaycastHit();
            bool uiClicked = UICamera.Raycast(new Vector3(curTouchPos[i].x, curTouchPos[i].y, 0), ref hit);
            if (uiClicked)
            {
              // Leaves the switch and skips both begin events; the loop goes on to the next touch.
              break;
            }
          }
          if (event_touchBegin != null) {
            event_touchBegin(this, args);
          }

          if (event_objectTouch != null) {
            event_objectTouch(this, getObjectUnderTouch(curTouchPos[i]), curTouchPhase[i], i);
          }
          break;
        case TouchPhase.Moved:
          wasMoved[fingerId] = true;
          if (event_touchMoved != null) {
            event_touchMoved(this, args);
          } 
          break;
        case TouchPhase.Stationary:
          if (event_touchStationary != null) {
            event_touchStationary(this, args);
          }
          break;
        case TouchPhase.Ended:
          if (event_touchEnded != null) {
            event_touchEnded(this, args);
          }
          // Fires after event_touchEnded, so a tap without movement raises both, in that order.
          if (event_touchEnded_nonMoved != null && !wasMoved[fingerId]) {
            event_touchEnded_nonMoved(this, args);
          }
          wasMoved.Remove(fingerId);
          break;
      }
    }
  }

  /// <summary>
  /// A hero in front of a cell wins because the Cell layer is tried only when no hero is hit; null
  /// if neither layer is hit.
  /// </summary>
  public static ITouchableObject[] getObjectUnderTouch(Vector2 touchPos) {
    ITouchableObject[] result = null;
    result = getObjectUnderTouchByLayer(touchPos, LayerMask.NameToLayer("Hero"));
    if (result == null) {
      result = getObjectUnderTouchByLayer(touchPos, LayerMask.NameToLayer("Cell"));
    }
    return result;
  }

  public static ITouchableObject[] getObjectUnderTouchByLayer(Vector2 touchPos, int layer) {
    ITouchableObject[] result = null;
    Ray ray = Camera.main.ScreenPointToRay(touchPos);
    // The result keeps RaycastAll's order, which is not sorted by distance; each slot holds what
    // getInterfaceComponent returns for that hit's transform.
    RaycastHit[] hit = Physics.RaycastAll(ray, 5000, 1 << layer);

    if (hit.Length == 0) {
      return null;
    }
    result = new ITouchableObject[hit.Length];
    for (int i = 0; i < hit.Length; ++i) {
      result[i] = hit[i].transform.getInterfaceComponent<ITouchableObject>();
    }

    return result;
  }
}

/// <summary>
/// Read-only snapshot of one touch; the constructor takes the current position before the begin
/// position.
/// </summary>
public class SingleTouchEventArgs : EventArgs {
  public Vector2 beginTouchPos {get; private set;}
  public Vector2 curTouchPos {get; private set;}
  public TouchPhase curTouchPhase {get; private set;}
  public Vector2 delta {get; private set;}
  public int id {get; private set;}

  public SingleTouchEventArgs(Vector2 curTouchPos, Vector2 beginTouchPos, TouchPhase curTouchPhase, Vector2 delta, int id) {
    this.curTouchPos = curTouchPos;
    this.curTouchPhase = curTouchPhase;
    this.beginTouchPos = beginTouchPos;
    this.delta = delta;
    this.id = id;
  }
}
