using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WreckController : MonoBehaviour {

  // Use this for initialization
  void Start () {
    StartCoroutine(CheckInScene());
  }

  // Destroy once the wreck is no longer near the visible area
  IEnumerator CheckInScene(){
    while (true) {
      // Checked once a second, so a wreck can stay up to a second after leaving the widened
      // viewport.
      if (!Utils.IsObjectVisible (gameObject, 0.7f)) {
        Destroy (gameObject);
      }
      yield return new WaitForSeconds (1.0f);
    }
  }
}
