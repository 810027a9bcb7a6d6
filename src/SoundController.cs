using UnityEngine;

/// <summary>
/// Holds the game scene's shared sound effects. Other scripts play most of them on their own
/// audio sources; PlayClip plays one on this object's source.
/// </summary>
public class SoundController : MonoBehaviour
{
    public static SoundController inst = null;

    public AudioClip GarbledAudio_1, GarbledAudio_2, GarbledAudio_3;
    public AudioClip WeaponLock;
    public AudioClip StallWarning, StallAlert;
    public AudioClip AlertMissileLaunch, AlertRadarWarning;
    public AudioClip CameraClick;

    private AudioSource mAudio;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != this)
        {
            Destroy(gameObject);
        }

        mAudio = GetComponent<AudioSource>();
        if (mAudio == null)
        {
            mAudio = gameObject.AddComponent<AudioSource>();
        }
    }

    public void PlayClip(AudioClip clip)
    {
        // One-shots overlap, so a click does not cut off a sound still playing.
        if (clip == null)
        {
            return;
        }
        mAudio.PlayOneShot(clip);
    }
}
