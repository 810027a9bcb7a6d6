/*
 * Each frame, turns the object toward world up when no target is set, or otherwise toward the
 * direction from the target to itself, at up to speed radians per second. Enabling the object
 * clears the target.
 */
using UnityEngine;

public class BombRotation : MonoBehaviour {

	public float speed;
	public GameObject target;

	// Use this for initialization
	void OnEnable () 
	{
		target = null;
	}
	
	// Update is called once per frame
	void Update () 
	{
		float step = speed * Time.deltaTime;

		if (target == null) 
		{
			Vector3 targetDir = Vector3.RotateTowards (transform.forward, Vector3.up, step, 1.0f);
			transform.rotation = Quaternion.LookRotation (targetDir);
		} 
		else 
		{
			Vector3 targetDir = Vector3.RotateTowards (transform.forward, transform.position - target.transform.position, step, 1.0f);
			transform.rotation = Quaternion.LookRotation (targetDir);
		}
	}
}
