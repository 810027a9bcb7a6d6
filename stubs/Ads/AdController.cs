// Stands in for the game's ad service (AdController over the MoPub ads SDK): shows no ads; each
// ad displayed or requested is recorded in Asked.
using System.Collections.Generic;
using UnityEngine;

public class AdController : MonoBehaviour
{
    public static AdController inst = null;

    // Ad unit ids.
    public const string MOPUB_HOUSE_AD = "HOUSE_AD";
    public const string MOPUB_ON_PLAY = "ON_PLAY";
    public const string MOPUB_IN_SCENE = "IN_SCENE";

    // stand-in only: what was asked, in order ("DisplayAd ON_PLAY", "RequestAd IN_SCENE").
    public static List<string> Asked = new List<string>();

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (inst != this)
        {
            Destroy(gameObject);
        }
    }

    public void DisplayAd(string adUnitId, bool interstitial)
    {
        Asked.Add("DisplayAd " + adUnitId);
    }

    public void RequestAd(string adUnitId, bool interstitial)
    {
        Asked.Add("RequestAd " + adUnitId);
    }
}
