/*
 * Forwards this child's collisions to its parent's FlyJet, doing nothing when the parent lacks
 * one.
 */
using UnityEngine;

public class FlyJetCollider : MonoBehaviour {
  private FlyJet mFlyJet;

  // Use this for initialization
  void Start () {
    mFlyJet = transform.parent.GetComponent<FlyJet>();
  }

  void OnCollisionEnter(Collision collision) {
    if (mFlyJet == null) return;
    mFlyJet.CollisionHelper(collision);
  }
}
