/*
 * Persists the mod's HUD position, scale, merge window and per-damage-type display and animation
 * toggles in Unity PlayerPrefs under keys prefixed DN_. Each property reads its key on every
 * access and falls back to a built-in default when the key is absent, so values are usable before
 * anything has been saved. Each setter writes its key and immediately calls PlayerPrefs.Save, so a
 * single assignment persists the change. ResetAll rewrites the keys with the same defaults the
 * getters use and saves once at the end.
 */
using UnityEngine;

/// <summary>
/// Centralized PlayerPrefs manager for all mod settings.
/// Survives game restarts, respawns, and session destruction.
/// </summary>
internal static class DNSettings
{
    // == HUD Layout ==
    public static float HudPosX
    {
        // Read on every get rather than cached, so a value written by ResetAll or another setter
        // is seen at once; this fallback matches the value ResetAll writes.
        get => PlayerPrefs.GetFloat("DN_HudPosX", DamageNumbersConfig.DefaultHudPositionX);
        // Saving inside the setter flushes PlayerPrefs to disk on every assignment, so setting
        // many values in a row saves once per value, unlike ResetAll, which saves once for all.
        set { PlayerPrefs.SetFloat("DN_HudPosX", value); PlayerPrefs.Save(); }
    }

    public static float HudPosY
    {
        get => PlayerPrefs.GetFloat("DN_HudPosY", DamageNumbersConfig.DefaultHudPositionY);
        set { PlayerPrefs.SetFloat("DN_HudPosY", value); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Seconds; ResetAll restores the same default.
    /// </summary>
    public static float MergeWindow
    {
        get => PlayerPrefs.GetFloat("DN_MergeWindow", DamageNumbersConfig.DefaultUniversalMergeWindow);
        set { PlayerPrefs.SetFloat("DN_MergeWindow", value); PlayerPrefs.Save(); }
    }

    public static float HudScale
    {
        // Default 1.0 is the unscaled size; DamageHUD.ApplyScale passes this value straight into
        // the CanvasScaler scaleFactor.
        get => PlayerPrefs.GetFloat("DN_HudScale", 1.0f);
        set { PlayerPrefs.SetFloat("DN_HudScale", value); PlayerPrefs.Save(); }
    }

    public static float FloatyScale
    {
        get => PlayerPrefs.GetFloat("DN_FloatyScale", 1.0f);
        set { PlayerPrefs.SetFloat("DN_FloatyScale", value); PlayerPrefs.Save(); }
    }

    // == Feature Toggles ==
    public static bool ShowDefaultDamage
    {
        // Booleans are stored as ints: the getter returns true only for exactly 1, so any other
        // stored number reads as off, and a missing key falls back to 1, meaning on.
        get => PlayerPrefs.GetInt("DN_ShowDefault", 1) == 1;
        // Writes only 1 or 0, so a value set here always round-trips through the getter unchanged.
        set { PlayerPrefs.SetInt("DN_ShowDefault", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool ShowBleedDamage
    {
        get => PlayerPrefs.GetInt("DN_ShowBleed", 1) == 1;
        set { PlayerPrefs.SetInt("DN_ShowBleed", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool ShowFireDamage
    {
        get => PlayerPrefs.GetInt("DN_ShowFire", 1) == 1;
        set { PlayerPrefs.SetInt("DN_ShowFire", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool ShowRoboDamage
    {
        get => PlayerPrefs.GetInt("DN_ShowRobo", 1) == 1;
        set { PlayerPrefs.SetInt("DN_ShowRobo", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool ShowExplosiveDamage
    {
        get => PlayerPrefs.GetInt("DN_ShowExplosive", 1) == 1;
        set { PlayerPrefs.SetInt("DN_ShowExplosive", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    // == Animation Per Type ==
    public static bool UseBleedAnimation
    {
        // The animation toggles use the same int encoding and default-on fallback as the
        // visibility toggles above.
        get => PlayerPrefs.GetInt("DN_UseBleedAnim", 1) == 1;
        set { PlayerPrefs.SetInt("DN_UseBleedAnim", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool UseFireAnimation
    {
        get => PlayerPrefs.GetInt("DN_UseFireAnim", 1) == 1;
        set { PlayerPrefs.SetInt("DN_UseFireAnim", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool UseRoboAnimation
    {
        get => PlayerPrefs.GetInt("DN_UseRoboAnim", 1) == 1;
        set { PlayerPrefs.SetInt("DN_UseRoboAnim", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool UseExplosiveAnimation
    {
        get => PlayerPrefs.GetInt("DN_UseExplosiveAnim", 1) == 1;
        set { PlayerPrefs.SetInt("DN_UseExplosiveAnim", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool UseBowAnimation
    {
        get => PlayerPrefs.GetInt("DN_UseBowAnim", 1) == 1;
        set { PlayerPrefs.SetInt("DN_UseBowAnim", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool UseShotgunAnimation
    {
        get => PlayerPrefs.GetInt("DN_UseShotgunAnim", 1) == 1;
        set { PlayerPrefs.SetInt("DN_UseShotgunAnim", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    /// <summary>Restores all settings to factory defaults.</summary>
    public static void ResetAll()
    {
        // Each default here must equal the fallback in the matching getter; if the two differ, a
        // reset key and a never-set key would read differently.
        PlayerPrefs.SetFloat("DN_HudPosX", DamageNumbersConfig.DefaultHudPositionX);
        PlayerPrefs.SetFloat("DN_HudPosY", DamageNumbersConfig.DefaultHudPositionY);
        PlayerPrefs.SetFloat("DN_MergeWindow", DamageNumbersConfig.DefaultUniversalMergeWindow);
        PlayerPrefs.SetFloat("DN_HudScale", 1.0f);
        PlayerPrefs.SetFloat("DN_FloatyScale", 1.0f);
        PlayerPrefs.SetInt("DN_ShowDefault", 1);
        PlayerPrefs.SetInt("DN_ShowBleed", 1);
        PlayerPrefs.SetInt("DN_ShowFire", 1);
        PlayerPrefs.SetInt("DN_ShowRobo", 1);
        PlayerPrefs.SetInt("DN_ShowExplosive", 1);
        PlayerPrefs.SetInt("DN_UseBleedAnim", 1);
        PlayerPrefs.SetInt("DN_UseFireAnim", 1);
        PlayerPrefs.SetInt("DN_UseRoboAnim", 1);
        PlayerPrefs.SetInt("DN_UseExplosiveAnim", 1);
        PlayerPrefs.SetInt("DN_UseBowAnim", 1);
        PlayerPrefs.SetInt("DN_UseShotgunAnim", 1);
        // Besides the keys behind this class's properties, the reset also writes the DPS, Robo,
        // Molo1, Molo2, Hit1 and Hit2 readout toggles, all set to 1.
        PlayerPrefs.SetInt("DN_ShowDpsLabel", 1);
        PlayerPrefs.SetInt("DN_ShowDpsValue", 1);
        PlayerPrefs.SetInt("DN_ShowDpsTimeSpan", 1);
        PlayerPrefs.SetInt("DN_ShowRoboLabel", 1);
        PlayerPrefs.SetInt("DN_ShowRoboTotal", 1);
        PlayerPrefs.SetInt("DN_ShowRoboBreakdown", 1);
        PlayerPrefs.SetInt("DN_ShowRoboKill", 1);
        PlayerPrefs.SetInt("DN_ShowMolo1Label", 1);
        PlayerPrefs.SetInt("DN_ShowMolo1Total", 1);
        PlayerPrefs.SetInt("DN_ShowMolo1Breakdown", 1);
        PlayerPrefs.SetInt("DN_ShowMolo1Kill", 1);
        PlayerPrefs.SetInt("DN_ShowMolo2Label", 1);
        PlayerPrefs.SetInt("DN_ShowMolo2Total", 1);
        PlayerPrefs.SetInt("DN_ShowMolo2Breakdown", 1);
        PlayerPrefs.SetInt("DN_ShowMolo2Kill", 1);
        PlayerPrefs.SetInt("DN_ShowHit1Label", 1);
        PlayerPrefs.SetInt("DN_ShowHit1Total", 1);
        PlayerPrefs.SetInt("DN_ShowHit1Breakdown", 1);
        PlayerPrefs.SetInt("DN_ShowHit1Kill", 1);
        PlayerPrefs.SetInt("DN_ShowHit1Victims", 1);
        PlayerPrefs.SetInt("DN_ShowHit2Label", 1);
        PlayerPrefs.SetInt("DN_ShowHit2Total", 1);
        PlayerPrefs.SetInt("DN_ShowHit2Breakdown", 1);
        PlayerPrefs.SetInt("DN_ShowHit2Kill", 1);
        PlayerPrefs.SetInt("DN_ShowHit2Victims", 1);
        // A single save after all the writes persists the whole reset together.
        PlayerPrefs.Save();
        Debug.Log("[DamageNumbers] All persistent settings restored to default.");
    }
}
