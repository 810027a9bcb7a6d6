using UnityEngine;

/// <summary>
/// Rotates the object each frame so its local right (x) axis points along its Rigidbody velocity.
/// </summary>
public class HugPath : MonoBehaviour
{

    private Rigidbody mRigidbody;

    // Use this for initialization
    void Start()
    {
        mRigidbody = gameObject.GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {

        // Objects without a Rigidbody keep their orientation.
        if (mRigidbody == null)
        {
            return;
        }
        transform.right = mRigidbody.velocity;

    }
}
