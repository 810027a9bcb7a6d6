using UnityEngine;

/// <summary>
/// The sky, fog, ambient light and sun of a mission. Built from the scene's SkySetting (DAWN,
/// MIDDAY, DUSK or NIGHT; anything else is MIDDAY), which picks a preset; each Set* replaces one
/// part of the preset with the scene's own value when it has one. Go applies the result.
/// Formats: Skybox a Resources path of a Material, Fog the fog density ("0" for none), colours
/// "r,g,b,a" in 0-255, light position "x,y,z" and rotation "x,y,z" in Euler degrees.
/// </summary>
public class SkySetting
{
    enum Sky {DAWN, MIDDAY, DUSK, NIGHT};

    // Presets, in the order of Sky
    static string[] SkyMats = { "skybox/dawn", "skybox/midday", "skybox/dusk", "skybox/night" };
    static float[] FogDensities = { 0.004f, 0.002f, 0.003f, 0.005f };
    static string[] FogColors = { "200,180,160,255", "190,210,230,255", "220,160,110,255", "20,25,40,255" };
    static string[] AmbientColors = { "150,130,120,255", "180,180,180,255", "140,110,90,255", "40,45,70,255" };
    static string[] LightRotations = { "10,60,0", "60,30,0", "10,-60,0", "40,30,0" };
    static string[] LightColors = { "255,210,170,255", "255,250,240,255", "255,170,110,255", "130,150,220,255" };
    static float[] LightIntensities = { 0.8f, 1.2f, 0.7f, 0.3f };
    // Targeting markers show more strongly against bright skies.
    static float[] TargetingAlphas = { 0.9f, 1.0f, 0.8f, 0.6f };
    static string LightPosition = "1500,600,-500";

    private Sky mSky;
    private Material mSkyMat;
    private float mFogDensity;
    private Color mFogColor;
    private Color mAmbientColor;
    private Vector3 mLightPos;
    private Quaternion mLightRot;
    private Color mLightColor;
    private float mLightIntensity;

    public SkySetting(string setting)
    {
        mSky = Sky.MIDDAY;
        if (setting != null)
        {
            string s = setting.ToUpper();
            if (s.StartsWith("DAWN"))
            {
                mSky = Sky.DAWN;
            }
            else if (s.StartsWith("DUSK"))
            {
                mSky = Sky.DUSK;
            }
            else if (s.StartsWith("NIGHT"))
            {
                mSky = Sky.NIGHT;
            }
        }
        int i = (int)mSky;
        SetSkyMat(SkyMats[i]);
        mFogDensity = FogDensities[i];
        mFogColor = Utils._StringToColor(FogColors[i]);
        mAmbientColor = Utils._StringToColor(AmbientColors[i]);
        mLightPos = Utils._StringToVector(LightPosition);
        mLightRot = Utils._StringToQuaternion(LightRotations[i]);
        mLightColor = Utils._StringToColor(LightColors[i]);
        mLightIntensity = LightIntensities[i];
    }

    public void SetSkyMat(string path)
    {
        if (IsSet(path))
        {
            mSkyMat = Resources.Load<Material>(path);
        }
    }

    public void SetFog(string density)
    {
        if (IsSet(density))
        {
            mFogDensity = float.Parse(density, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public void SetFogColor(string col)
    {
        if (IsSet(col))
        {
            mFogColor = Utils._StringToColor(col);
        }
    }

    public void SetAmbientColor(string col)
    {
        if (IsSet(col))
        {
            mAmbientColor = Utils._StringToColor(col);
        }
    }

    public void SetLightPos(string pos)
    {
        if (IsSet(pos))
        {
            mLightPos = Utils._StringToVector(pos);
        }
    }

    public void SetLightRot(string rot)
    {
        if (IsSet(rot))
        {
            mLightRot = Utils._StringToQuaternion(rot);
        }
    }

    public void SetLightColor(string col)
    {
        if (IsSet(col))
        {
            mLightColor = Utils._StringToColor(col);
        }
    }

    /// <summary>
    /// 0, as a scene without the value reads, keeps the preset.
    /// </summary>
    public void SetLightIntensity(float f)
    {
        if (f > 0)
        {
            mLightIntensity = f;
        }
    }

    public void Go(GameObject light)
    {
        RenderSettings.skybox = mSkyMat;
        RenderSettings.fog = (mFogDensity > 0);
        RenderSettings.fogDensity = mFogDensity;
        RenderSettings.fogColor = mFogColor;
        RenderSettings.ambientLight = mAmbientColor;

        if (light == null)
        {
            return;
        }
        light.transform.position = mLightPos;
        light.transform.rotation = mLightRot;
        Light l = light.GetComponent<Light>();
        if (l != null)
        {
            l.color = mLightColor;
            l.intensity = mLightIntensity;
        }
    }

    /// <summary>
    /// The light that keeps the player's aircraft visible is on only at night.
    /// </summary>
    public void UpdatePlayerLight(GameObject playerLight)
    {
        if (playerLight == null)
        {
            return;
        }
        playerLight.SetActive(mSky == Sky.NIGHT);
    }

    public void UpdateTargetingAlpha(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        Utils.ChangeGameObjectAlpha(target, TargetingAlphas[(int)mSky]);
    }

    static bool IsSet(string s)
    {
        return s != null && !s.Trim().Equals(string.Empty);
    }
}
