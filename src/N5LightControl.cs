/*
 * Turns real-time shadows on or off for the main light and the tile renderers, and keeps the
 * choice in PlayerPrefs under ENABLE_RT_SHADOW. Awake picks the starting value and sets the light,
 * Start applies it to the tiles, and EnableRTShadow changes it later and broadcasts the change.
 */
using UnityEngine;

public class N5LightControl : MonoBehaviour {
    public Light lightMain;
    public MeshRenderer[] arrayTiles;

    public static N5LightControl Static;

    private bool enableRTShadow = true;

    void Awake()
    {   
        bool hasEnableRTValue = PlayerPrefs.HasKey("ENABLE_RT_SHADOW");
        Debug.LogWarning("Processor Count - " + SystemInfo.processorCount);
        if (hasEnableRTValue)
        {
            enableRTShadow = PlayerPrefs.GetInt("ENABLE_RT_SHADOW", 1) == 1;
        }
        else
        {
            // With no saved choice, shadows are on for four or more cores, or when the core count
            // is reported as 0.
            enableRTShadow = SystemInfo.processorCount >= 4 || SystemInfo.processorCount == 0;
        }

        if(enableRTShadow)
        {
            lightMain.shadows = LightShadows.Hard;
        }
        else
        {
            lightMain.shadows = LightShadows.None;
        }

        Static = this;
    }

    // Use this for initialization
    void Start () {
        foreach(MeshRenderer meshRenderer in arrayTiles)
        {
            meshRenderer.receiveShadows = enableRTShadow;
        }
	}

    void OnDestroy()
    {
        Static = null;
    }

    public void EnableRTShadow(bool inEnable)
    {
        // An unchanged value does nothing, so there is no save and no broadcast.
        if (inEnable != enableRTShadow)
        {
            PlayerPrefs.SetInt("ENABLE_RT_SHADOW", inEnable ? 1 : 0);
            enableRTShadow = inEnable;
            if (inEnable)
            {
                lightMain.shadows = LightShadows.Hard;
            }
            else
            {
                lightMain.shadows = LightShadows.None;
            }

            // Listeners receive the new value as the only argument.
            LsEventListener.Broadcast("EVENT_ENABLE_RT_SHADOW", new object[] { inEnable });

            foreach(MeshRenderer meshRenderer in arrayTiles)
            {
                meshRenderer.receiveShadows = enableRTShadow;
            }
        }
    }

    public bool IsEnableRTShadow()
    {
        return enableRTShadow;
    }
}
