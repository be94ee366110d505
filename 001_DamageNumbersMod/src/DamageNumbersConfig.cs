/*
 * Central constants for the damage numbers display: timing windows and timeouts, DPS tracking
 * limits, an explosion damage threshold, the default HUD offset, a breakdown entry limit, font
 * sizes and text colours. Every member is a compile-time constant except UniversalMergeWindow, a
 * mutable static that starts at DefaultUniversalMergeWindow.
 */
using UnityEngine;

public static class DamageNumbersConfig {
    public const float HideHudAfterInactivity = 38f;
    public const float PurgeDeadEntityIdAfter = 120f;

    public const float DefaultUniversalMergeWindow = 1.5f;
    public const float SustainedFireWindow = 1.0f;
    public const float ProjectileEventMergeWindow = 0.25f;
    public const float AutomatedDefenseMergeWindow = 5.0f;
    public const float RoboticDamageLineHideAfter = 15f;

    public const float MolotovRunWindow = 20f;
    public const float MolotovRunGap = 2f;
    public const float MolotovIndividualHideAfter = 30f;

    public const float DpsMinCalcWindow = 1.0f;
    public const float DpsMaxHistoryWindow = 30.0f;
    public const float DpsFightEndTimeout = 5.0f; // DPS counter resets after X seconds of inactivity
    public const float HideDpsAfter = 30.0f;
    public const string PlayerInCombatBuffName = "buffIsAggro";

    public const int ExplosionDamageThreshold = 10;

    /// <summary>
    /// Default HUD anchored position; CmdDnReset restores the HUD rect to these two values.
    /// </summary>
    public const float DefaultHudPositionX = 400.0f;
    public const float DefaultHudPositionY = -100.0f;

    public const int MaxStandardBreakdownEntriesToShow = 5;

    public const string ApproxSymbol = "≈";

    /// <summary>
    /// Writable at runtime, while DefaultUniversalMergeWindow stays as the fixed value to return
    /// to.
    /// </summary>
    public static float UniversalMergeWindow = DefaultUniversalMergeWindow;

    // ---- Font Sizes ----  
    public const int FSizeBig = 28;
    public const int FSizeMedium = 22;
    public const int FSizeSmall = 16;
    public const int FSizeOverkill = 14;

    // ---- Text Colors ----  
    public const string ColorBig     = "#FFFF00";
    public const string ColorMedium  = "#DDDDDD";
    public const string ColorSmall   = "#00E5FF";
    public const string ColorOverkill = "#B0B0B0";
    public const string ColorCritical = "#FF6347";
}
