/*
 * Drives a recording indicator in the UI: it toggles between recording and stopped, blinks a
 * record light, shows elapsed time, and on stop grabs a screen thumbnail and shows the play
 * buttons. A single static instance is kept. Each start and stop first stops every coroutine, so
 * the light and timer never run twice.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ViewFinderController : MonoBehaviour {

  public GameObject _RecordLight;
  public Text _Timer;
  public GameObject [] _PlayButtons;
  public Text _videoRecText = null;

  bool mIsVideoRecording = false;
  float mBlinkTime = 0.5f;
  bool mIsVideoRecordingAvailable = false;
  Texture2D mThumbnailTexture = null;


  public static ViewFinderController inst = null;

  /// <summary>
  /// Keeps the first instance as inst and destroys later copies.
  /// </summary>
  void Awake(){
    if (inst == null) {
      inst = this;
    } else {
      Destroy (gameObject);
    }
  }

  public void Reset(){
    _videoRecText.text = "REC"; 
    mIsVideoRecording = false;
    foreach (GameObject go in _PlayButtons) {
      go.SetActive (false);
    }
  }

  public void RecordVideo(){
    if (mIsVideoRecording) {
      StopRecording ();
    } else {
      StartRecording ();
    }
  }

  public void StartRecording(){
    // Stops any earlier blink and timer, so each recording starts a fresh timer at 00:00:00.
    StopAllCoroutines ();
    mIsVideoRecording = true;
    mIsVideoRecordingAvailable = false;
    _videoRecText.text = "STOP";
    foreach (GameObject go in _PlayButtons) {
      go.SetActive (false);
    }
    StartCoroutine (BlinkRecordLight ());
    StartCoroutine (UpdateTimer ());
  }

  void ThumbnailCapture(){
    // Copies the whole screen from the active render target into an RGB texture without mipmaps;
    // Apply uploads it.
    mThumbnailTexture = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
    mThumbnailTexture.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
    mThumbnailTexture.Apply ();
  }

  public void StopRecording(){
    // Stops the blink and the timer; the timer keeps the recorded length.
    StopAllCoroutines ();
    mIsVideoRecording = false;
    _RecordLight.SetActive (false);
    _videoRecText.text = "REC";
    ThumbnailCapture ();
    mIsVideoRecordingAvailable = true;
    foreach (GameObject go in _PlayButtons) {
      go.SetActive (true);
    }
  }

  public Texture2D GetThumbnail(){
    return mThumbnailTexture;
  }

  public bool IsVideoRecordingAvailable(){
    return mIsVideoRecordingAvailable;
  }

  IEnumerator BlinkRecordLight(){
    // Alternates off and on every mBlinkTime seconds for as long as the light exists.
    while (_RecordLight != null) {
      _RecordLight.SetActive (false); 
      yield return new WaitForSeconds(mBlinkTime);
      _RecordLight.SetActive (true); 
      yield return new WaitForSeconds(mBlinkTime);
    }
  }

  IEnumerator UpdateTimer(){
    int secs = 0;
    while (true) {
      _Timer.text = Utils.TimeToText (secs++);
      yield return new WaitForSeconds (1.0f);
    }
  }

  public void ReplayVideo(){
   }
}
