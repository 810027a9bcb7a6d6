/*
 * Shows frame time and frames per second in the top-left corner, from a smoothed frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class fpsHUD : MonoBehaviour {

  float deltaTime = 0.0f;
  int frameCount = 0;

  void Update () {
    frameCount++;
    // Exponential average with a weight of 0.1: from 0.016 with a new 0.033 frame it moves to
    // 0.0177.
    deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
 }

  void OnGUI () {
    int w = Screen.width, h = Screen.height;
    GUIStyle style = new GUIStyle();

    Rect rect = new Rect(0, 0, w, h * 2 / 100);
    style.alignment = TextAnchor.UpperLeft;
    style.fontSize = h * 3 / 100;
    style.normal.textColor = Color.white;

    // msec holds milliseconds per frame; 16.7 ms corresponds to 60 fps.
    float msec = deltaTime * 1000.0f;
    float fps = 1.0f/deltaTime;
    string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
    GUI.Label(rect, text, style);
  }
}
