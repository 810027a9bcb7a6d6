/*
 * Destroys the vehicle on collision. Contact with an object on layer 8 is only logged. Any other
 * collision spawns the Detonator prefab at the vehicle's position with no rotation, then destroys
 * this object.
 */
using UnityEngine;


public class MaybeDestroyAndExplode : MonoBehaviour {
  public string myNameTwo;
  public GameObject Detonator;
  // Use this for initialization
  void Start () {
    Debug.Log ("The ground vehicle is here. ");
  }

  void OnCollisionEnter(Collision collision) {
    Debug.Log("The vehicle collided with something.");

    Debug.Log("Should I execute this detonator " + this.Detonator);
    if (collision.gameObject.layer==8)
      {
      Debug.Log ("vehicle collided but does not explode"+collision.gameObject.layer +" "+this.gameObject.layer);
      }
    else
      {
      Debug.Log ("Tank goes boom "+collision.gameObject.layer +" "+this.gameObject.layer);
      // Spawns the explosion at the current position, then queues this object for destruction.
      Instantiate(Detonator, this.transform.position, Quaternion.identity);
      Destroy(gameObject);
      Debug.Log("Tank goes boom"+collision.gameObject.layer);
      }
  }


  void OnDestroy () {
    print("The ground vehicle object was destroyed");
  }
}
