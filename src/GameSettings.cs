using UnityEngine;

/// <summary>
/// Build, device and store settings, and the numbers the server can tune. The server's values come
/// from Ticker.json's ServerConfig (LoadData); until it arrives, or when it can't be had, the
/// numbers shipped with the app apply.
/// </summary>
public static class GameSettings
{
    // Shipped with the app
    const int NumGuidedItems = 3;       // guided bombs or rockets per mission once bought
    const int NumPromoBombs = 0;        // free guided bombs per mission
    const int NumPromoRockets = 0;      // free guided rockets per mission
    const bool PromoTargetingOn = false;
    const int PromoTargetingTime = 30;  // seconds of free targeting at the start of a mission

    const string PurchasedPrefix = "Purchased.";

    /// <summary>
    /// The Amazon build defines AMAZON_STORE; every other build takes the Google Play path.
    /// </summary>
    public static bool IsAmazonGameCircle()
    {
#if AMAZON_STORE
        return true;
#else
        return false;
#endif
    }

    /// <summary>
    /// True once InAppPurchaser has recorded the store's confirmation; kept in PlayerPrefs.
    /// </summary>
    public static bool IsProductPurchased(string id)
    {
        return PlayerPrefs.GetInt(PurchasedPrefix + id, 0) == 1;
    }

    /// <summary>
    /// Only InAppPurchaser calls this, when the store confirms a purchase.
    /// </summary>
    internal static void SetProductPurchased(string id)
    {
        PlayerPrefs.SetInt(PurchasedPrefix + id, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Fog effects and the detailed models only on devices with 2 GB of memory or more.
    /// </summary>
    public static bool IsHighQuality()
    {
        return SystemInfo.systemMemorySize >= 2048;
    }

    public static int GetNumGuidedItems()
    {
        GameConfig gc = GetServerSettings();
        if (gc == null)
        {
            return NumGuidedItems;
        }
        return gc.NumGuidedItems;
    }

    public static int GetNumPromoBombs()
    {
        GameConfig gc = GetServerSettings();
        if (gc == null)
        {
            return NumPromoBombs;
        }
        return gc.NumPromoBombs;
    }

    public static int GetNumPromoRockets()
    {
        GameConfig gc = GetServerSettings();
        if (gc == null)
        {
            return NumPromoRockets;
        }
        return gc.NumPromoRockets;
    }

    public static bool GetPromoTargetingOn()
    {
        GameConfig gc = GetServerSettings();
        if (gc == null)
        {
            return PromoTargetingOn;
        }
        return gc.PromoTargetingOn;
    }

    public static int GetPromoTargetingTime()
    {
        GameConfig gc = GetServerSettings();
        if (gc == null)
        {
            return PromoTargetingTime;
        }
        return gc.PromoTargetingTime;
    }

    static GameConfig GetServerSettings()
    {
        if (LoadData.inst == null)
        {
            return null;
        }
        return LoadData.inst.GetServerSettings();
    }
}
