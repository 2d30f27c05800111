/*
 * Keeps a tilted perspective camera over a flat play area and moves it with touch gestures: a
 * two-finger pinch dollies it along its view axis and a one-finger drag pans it over the ground.
 * Start places a large ground collider on its own layer and records where the four screen corners
 * land on it. Later moves are checked against those corner positions to hold the view near its
 * starting footprint. Both gestures come from the touch controller's moved event, so that
 * controller's singleton must exist before Start runs here.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

  /// <summary>
  /// Set in Awake; OnDestroy clears it only while it still points at this instance.
  /// </summary>
  public static CameraController runtime;
  Vector3 startPosition;
  private int ingameCameraStuffLayer, ingameCameraStuffLayerMask;
  /// <summary>
  /// Ground hits of the viewport corners at the starting pose; checkPos measures drift against
  /// these.
  /// </summary>
  Vector3 topLeft, topRight, bottomRight, bottomLeft;

	void Awake () {
    runtime = this;
  }

  void Start () {
    // Fixed starting pose; startPosition.y (970) later becomes the upper limit for zoom.
    transform.position = new Vector3(-580, 970, 0);
    transform.rotation = Quaternion.Euler(new Vector3(60, 90, 0));
    camera.fieldOfView = 20;
    camera.isOrthoGraphic = false;
    camera.nearClipPlane = 100;
    camera.farClipPlane = 1260;
    
    startPosition = transform.position;
    ingameCameraStuffLayer = LayerMask.NameToLayer("IngameCameraStuff");
    ingameCameraStuffLayerMask = 1 << ingameCameraStuffLayer;
    // Exists only as a plane for viewport rays to hit; its center sits at y = -0.5, and
    // getPointPos masks its rays to this layer.
    GameObject field = new GameObject("Field");
    field.transform.parent = transform;
    field.AddComponent<BoxCollider>();
    field.transform.position = new Vector3(0, -0.5f, 0);
    field.transform.localScale = new Vector3(10000, 1, 10000);
    field.layer = ingameCameraStuffLayer;
    field.transform.parent = null;
    
    topLeft = getPointPos(new Vector3(0, 1, 0));
    topRight = getPointPos(new Vector3(1, 1, 0));
    bottomRight = getPointPos(new Vector3(1, 0, 0));
    bottomLeft = getPointPos(new Vector3(0, 0, 0));

    SingleTouchController.runtime.event_touchMoved += handleTouchMoved;
  }
  
  private void handleTouchMoved(SingleTouchController sender, SingleTouchEventArgs e) {
    // The change in finger spacing since last frame, in pixels, becomes the dolly distance, so
    // fingers spreading 20 pixels apart move the camera 20 units forward.
    if (SingleTouchController.runtime.touchCount == 2) {
      var distPrev = Vector2.Distance(sender.curTouchPos[0] - sender.delta[0], sender.curTouchPos[1] - sender.delta[1]);
      var distCur = Vector2.Distance(sender.curTouchPos[0], sender.curTouchPos[1]);

      zoom(distCur - distPrev);
    } else if (SingleTouchController.runtime.touchCount == 1 && TouchHandler.runtime.touchedObjects.Keys.Count == 0) {
      // beginTouchPos is filled only on the Began frame and is (0, 0) on later frames.
      if (Vector2.Distance(e.beginTouchPos, e.curTouchPos) > 30) {
        GameWindow.runtime.CloseTrapMenu();
      }
      // Both screen points are projected onto the ground, and the camera moves by their difference
      // in x and z only, so the ground point under the finger follows it and the height is
      // unchanged.
      Vector3 prevPos = getPointPos(camera.ScreenToViewportPoint(e.curTouchPos - e.delta));
      Vector3 curPos = getPointPos(camera.ScreenToViewportPoint(e.curTouchPos));
      Vector3 dist = prevPos - curPos;
      dist = new Vector3(dist.x, 0, dist.z);
      transform.position += dist;
      
      if (!checkPos()) {
        transform.position -= dist;
      }
    }
  }
  
  /// <summary>
  /// Steps along the camera's local z, then undoes the step if the height leaves the range 450 to
  /// the start height; at y 500, a step to y 440 is clamped, so it is reverted.
  /// </summary>
  private void zoom(float delta) {
    transform.Translate(new Vector3(0, 0, delta));
    Vector3 pos = transform.position;
    pos.y = Mathf.Clamp(pos.y, 450, startPosition.y);
    if (transform.position.y != pos.y) {
      transform.Translate(new Vector3(0, 0, -delta));
    }
    
    checkPos();
  }
  
  private bool checkPos() {
    Vector2 delta;
    return checkPos(out delta);
  }
  
  /// <summary>
  /// delta.x collects overshoot of the top corners along z, delta.y that of the left corners along
  /// x. Two positive overshoots in one axis, or one whose sum with its opposite is positive, return
  /// false without moving. Otherwise a lone overshoot is offset: distTopLeftHeight 5 and
  /// distTopRightHeight -8 sum to -3, so delta.x is 5 and the camera moves -5 in z.
  /// </summary>
  private bool checkPos(out Vector2 delta) {
    bool ret = true;
    delta = new Vector2();
    Vector3 curTopLeft = getPointPos(new Vector3(0, 1, 0));
    Vector3 curTopRight = getPointPos(new Vector3(1, 1, 0));
    Vector3 curBottomRight = getPointPos(new Vector3(1, 0, 0));
    Vector3 curBottomLeft = getPointPos(new Vector3(0, 0, 0));
    float distTopLeftHeight = curTopLeft.z - topLeft.z;
    float distTopRightHeight = topRight.z - curTopRight.z;
    float distTopLeftWidth = curTopLeft.x - topLeft.x;
    float distTopRightWidth = bottomLeft.x - curBottomLeft.x;
    
    
    if (distTopLeftHeight > 0 && distTopRightHeight > 0) {
      delta.x = distTopLeftHeight + distTopRightHeight;
      ret = false;
    } else if (distTopLeftHeight > 0) {
      float tmp = distTopRightHeight + distTopLeftHeight;
      if (tmp > 0) {
        delta.x = distTopRightHeight;
        ret = false;
      } else {
        delta.x = distTopLeftHeight;
      }
    }
    else if (distTopRightHeight > 0) {
      float tmp = distTopRightHeight + distTopLeftHeight;
      if (tmp > 0) {
        delta.x = distTopLeftHeight;
        ret = false;
      } else {
        delta.x = -distTopRightHeight;
      }
    }
    
    if (distTopLeftWidth > 0 && distTopRightWidth > 0) {
      delta.y = distTopLeftWidth + distTopRightWidth;
      ret = false;
    } else if (distTopLeftWidth > 0) {
      float tmp = distTopLeftWidth + distTopRightWidth;
      if (tmp > 0) {
        delta.y = distTopRightWidth;
        ret = false;
      } else {
        delta.y = -distTopLeftWidth;
      }
    }
    else if (distTopRightWidth > 0) {
      float tmp = distTopLeftWidth + distTopRightWidth;
      if (tmp > 0) {
        delta.y = distTopLeftWidth;
        ret = false;
      } else {
        delta.y = distTopRightWidth;
      }
    }
    
    if (ret) {
      transform.position += new Vector3(delta.y, 0, -delta.x);
    }
    
    return ret;
  }

  /// <summary>
  /// A miss returns Vector3.zero, which callers use without checking.
  /// </summary>
  Vector3 getPointPos(Vector3 viewportPoint) {
    Ray camRay = camera.ViewportPointToRay(viewportPoint);
    RaycastHit rayHit;
    if (Physics.Raycast(camRay, out rayHit, 10000, ingameCameraStuffLayerMask)) {
      return rayHit.point;
    } else {
      return Vector3.zero;
    }
  }

  /// <summary>
  /// Despite its name, the argument is used as screen coordinates; the segment runs from depth 0 to
  /// the far clip plane, and the first "Cell" hit or Vector3.zero is returned.
  /// </summary>
  public static Vector3 getWorldPoint(Vector2 viewportPoint) {
    Vector3 point1 = Camera.main.ScreenToWorldPoint(new Vector3(viewportPoint.x, viewportPoint.y, 0));
    Vector3 point2 = Camera.main.ScreenToWorldPoint(new Vector3(viewportPoint.x, viewportPoint.y, Camera.main.farClipPlane));
    RaycastHit hit;
    if (Physics.Linecast(point1, point2, out hit, 1 << LayerMask.NameToLayer("Cell"))) {
      return hit.point;
    }
    return Vector3.zero;
  }

  void OnDestroy() {
    // An instance already replaced as runtime skips both steps.
    if (runtime == this) {
      if (SingleTouchController.runtime != null) {
        SingleTouchController.runtime.event_touchMoved -= handleTouchMoved;
      }
      runtime = null;
    }
  }
}
