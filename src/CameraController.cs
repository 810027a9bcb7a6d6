/*
 * Flies one master camera between a set of placed cameras, switching target on a timer or from an
 * on-screen button. Start hides the listed cameras behind the master, Update eases the master
 * toward the camera at index, and both Update and OnGUI advance index with wraparound.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
    public Camera[] cameras;
    public float[] transitions;

    public Camera MasterCamera;

    public int index;

    public float NextTime;
    public bool KeepRepeating = true;
    public float RepeatTime = 10.0f;
    public float WaitTime = 5.0f;

    void Start()
    {
        foreach (Camera c in cameras)
        {
            // Depth -10 keeps each listed camera below the master (depth 1), so the master's view
            // draws on top.
            c.depth = -10;
        }
        MasterCamera.depth = 1;

        index = 0;
    }

    void Update()
    {
        // Moves a quarter of the remaining gap each frame, e.g. 8 units becomes 6, then 4.5, so
        // easing speed depends on frame rate.
        MasterCamera.transform.position = Vector3.Lerp(MasterCamera.transform.position, cameras[index].transform.position, 0.25f);
        MasterCamera.transform.rotation = Quaternion.Lerp(MasterCamera.transform.rotation, cameras[index].transform.rotation, 0.25f);
        // Switching waits until transitions[0] seconds have passed and stops after 35 seconds.
        if (Time.fixedTime > NextTime && Time.fixedTime > transitions[0] && Time.fixedTime < 35)
        {
            // Uses the entry for the camera being left, so transitions needs at least as many
            // entries as cameras.
            NextTime = Time.fixedTime + transitions[index];
            Debug.Log("lerp to camera index" + index + " Curtime is " + Time.fixedTime + " NextTime is " + NextTime + "next transition time" + transitions[index]);
            // Wraps around, e.g. with 3 cameras index 2 becomes 0.
            index = ((index + 1) % cameras.Length);

        }


    }

    void OnGUI()
    {
        if (GUILayout.Button("Next Camera"))
        {
            index = ((index + 1) % cameras.Length);
        }
    }

    /// <summary>
    /// Logs four steps t seconds apart, then clears KeepRepeating, so the loop runs once per call.
    /// </summary>
    IEnumerator ScheduleCamera(float t)
    {
        while (KeepRepeating)
        {
            Debug.Log("do first thing");
            yield return new WaitForSeconds(t);
            Debug.Log("do second thing");
            yield return new WaitForSeconds(t);
            Debug.Log("do third thing");
            yield return new WaitForSeconds(t);
            Debug.Log("do fourth thing");
            yield return new WaitForSeconds(t);
            KeepRepeating = false;
        }
    }
}
