/*
 * Moves the camera to track the Player each physics step, keeping it a fixed horizontal offset
 * ahead in its direction of travel. Height stays at the starting value until the player rises past
 * a threshold, then follows one-for-one. Init derives both offsets from the screen extents, and
 * Start calls it before tracking begins.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {

  private Transform target;
  private float heightDelta;
  private float initialY;
  private float widthDelta;
  private float targetScreenX = 0.30f;
  private Vector3 prevTargetPos = Vector3.zero;
  private Vector3 prevCameraPos = Vector3.zero;
  private bool leftToRight = true;
  private float cameraFlipSpeed = 2;
  private bool stopTracking;

  // Use this for initialization
  void Start () {
      initialY = transform.position.y;

      GetTarget();
      Init();
  }

  void GetTarget() {
    GameObject go = GameObject.FindGameObjectWithTag("Player");
      if (go != null) {
          target = go.transform;
      }
  }

  void FixedUpdate() {
    if (stopTracking) {
      return;
    }
    if (target == null) GetTarget();
    if (target == null) return;


    Vector3 pos = transform.position;
    if (target.position.y <= heightDelta) {
        pos.y = initialY;
    }
    else {
      pos.y = initialY + target.position.y - heightDelta ;
    }
    if (prevTargetPos.x <= target.position.x) {
      if (leftToRight) {
        pos.x = target.position.x + widthDelta;
      }
      else {
        // On reversal the camera moves twice the target's distance each step until it reaches the
        // mirrored offset, then snaps there and flips direction.
        float dist = target.position.x - prevTargetPos.x;
        pos.x = prevCameraPos.x + cameraFlipSpeed * dist;
        if (pos.x >= target.position.x + widthDelta) {
          pos.x = target.position.x + widthDelta;
          leftToRight = true;
        }
      }
    }
    else {
      if (!leftToRight) {
        pos.x = target.position.x - widthDelta;
      } else {
        float dist = prevTargetPos.x - target.position.x;
        pos.x = prevCameraPos.x - cameraFlipSpeed * dist;
        if (pos.x <= target.position.x - widthDelta) {
          pos.x = target.position.x - widthDelta;
          leftToRight = false;
        }
      }
    }
    transform.position = pos;
    prevTargetPos = target.position;
    prevCameraPos = transform.position;
  }

  public void SetStopTracking(bool flag) {
    stopTracking = flag;
  }

  public void Init() {
    Vector3 pos = transform.position;
    Vector3 tempPos = pos;
    // Screen extents are measured with the camera at its initial height, then the original
    // position is restored.
    tempPos.y = initialY;
    transform.position = tempPos;
    Vector3 backLL = Utils._GetScreenLL();
    float width = Utils._GetScreenWidth();
    float height = Utils._GetScreenHeight();
    heightDelta = 0.75f * height + backLL.y;
    // Example: width 20 gives widthDelta (0.5 - 0.30) * 20 = 4, so the player sits 30% of the
    // width from the trailing screen edge.
    widthDelta = (0.5f - targetScreenX) * width;
    transform.position = pos;
    transform.rotation = Quaternion.identity;
    if (target == null) GetTarget();
    if (target != null) prevTargetPos = target.position;
    prevCameraPos = transform.position;
  }
}
