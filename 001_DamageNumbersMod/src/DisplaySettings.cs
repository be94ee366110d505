/*
 * Keeps on/off visibility toggles for the damage numbers text fields in Unity PlayerPrefs, stored
 * as the integers 1 and 0 under keys that start with "DN_". Every property getter reads
 * PlayerPrefs afresh through GetBool, so nothing is cached and a key written anywhere else shows
 * up on the next read. Every setter writes through SetBool and then calls PlayerPrefs.Save at
 * once, so each toggle reaches storage without the caller doing anything more.
 */
using UnityEngine;

/// <summary>
/// Persisted on/off toggles for the individual text fields of the damage numbers UI.
/// </summary>
public static class DisplaySettings
{
    /// <summary>
    /// An absent key defaults to 1, so each field starts out shown until the user turns it off;
    /// only a stored 1 reads as true, so 0 or any other integer counts as hidden.
    /// </summary>
    private static bool GetBool(string key) => PlayerPrefs.GetInt(key, 1) == 1;
    /// <summary>
    /// Writes the value without saving; the property setters below follow it with PlayerPrefs.Save,
    /// and any new caller must do the same for the value to persist right away.
    /// </summary>
    private static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);

    /// <summary>
    /// The getter and setter of each property must name the same key string, because renaming a key
    /// orphans the saved choice and the field falls back to the default of shown.
    /// </summary>
    public static bool ShowDpsLabel     { get => GetBool("DN_ShowDpsLabel");     set { SetBool("DN_ShowDpsLabel", value); PlayerPrefs.Save(); } }
    public static bool ShowDpsValue     { get => GetBool("DN_ShowDpsValue");     set { SetBool("DN_ShowDpsValue", value); PlayerPrefs.Save(); } }
    public static bool ShowDpsTimeSpan  { get => GetBool("DN_ShowDpsTimeSpan");  set { SetBool("DN_ShowDpsTimeSpan", value); PlayerPrefs.Save(); } }

    /// <summary>
    /// These four toggles share the Label, Total, Breakdown and Kill pattern that the two groups
    /// below repeat under their own key prefixes.
    /// </summary>
    public static bool ShowRoboLabel    { get => GetBool("DN_ShowRoboLabel");    set { SetBool("DN_ShowRoboLabel", value); PlayerPrefs.Save(); } }
    public static bool ShowRoboTotal    { get => GetBool("DN_ShowRoboTotal");    set { SetBool("DN_ShowRoboTotal", value); PlayerPrefs.Save(); } }
    public static bool ShowRoboBreakdown { get => GetBool("DN_ShowRoboBreakdown"); set { SetBool("DN_ShowRoboBreakdown", value); PlayerPrefs.Save(); } }
    public static bool ShowRoboKill     { get => GetBool("DN_ShowRoboKill");     set { SetBool("DN_ShowRoboKill", value); PlayerPrefs.Save(); } }

    public static bool ShowMolo1Label    { get => GetBool("DN_ShowMolo1Label");    set { SetBool("DN_ShowMolo1Label", value); PlayerPrefs.Save(); } }
    public static bool ShowMolo1Total    { get => GetBool("DN_ShowMolo1Total");    set { SetBool("DN_ShowMolo1Total", value); PlayerPrefs.Save(); } }
    public static bool ShowMolo1Breakdown { get => GetBool("DN_ShowMolo1Breakdown"); set { SetBool("DN_ShowMolo1Breakdown", value); PlayerPrefs.Save(); } }
    public static bool ShowMolo1Kill     { get => GetBool("DN_ShowMolo1Kill");     set { SetBool("DN_ShowMolo1Kill", value); PlayerPrefs.Save(); } }

    public static bool ShowMolo2Label    { get => GetBool("DN_ShowMolo2Label");    set { SetBool("DN_ShowMolo2Label", value); PlayerPrefs.Save(); } }
    public static bool ShowMolo2Total    { get => GetBool("DN_ShowMolo2Total");    set { SetBool("DN_ShowMolo2Total", value); PlayerPrefs.Save(); } }
    public static bool ShowMolo2Breakdown { get => GetBool("DN_ShowMolo2Breakdown"); set { SetBool("DN_ShowMolo2Breakdown", value); PlayerPrefs.Save(); } }
    public static bool ShowMolo2Kill     { get => GetBool("DN_ShowMolo2Kill");     set { SetBool("DN_ShowMolo2Kill", value); PlayerPrefs.Save(); } }

    /// <summary>
    /// Besides the four fields of the groups above, each Hit group has a fifth toggle for Victims.
    /// </summary>
    public static bool ShowHit1Label     { get => GetBool("DN_ShowHit1Label");     set { SetBool("DN_ShowHit1Label", value); PlayerPrefs.Save(); } }
    public static bool ShowHit1Total     { get => GetBool("DN_ShowHit1Total");     set { SetBool("DN_ShowHit1Total", value); PlayerPrefs.Save(); } }
    public static bool ShowHit1Breakdown { get => GetBool("DN_ShowHit1Breakdown"); set { SetBool("DN_ShowHit1Breakdown", value); PlayerPrefs.Save(); } }
    public static bool ShowHit1Kill      { get => GetBool("DN_ShowHit1Kill");      set { SetBool("DN_ShowHit1Kill", value); PlayerPrefs.Save(); } }
    public static bool ShowHit1Victims   { get => GetBool("DN_ShowHit1Victims");   set { SetBool("DN_ShowHit1Victims", value); PlayerPrefs.Save(); } }

    public static bool ShowHit2Label     { get => GetBool("DN_ShowHit2Label");     set { SetBool("DN_ShowHit2Label", value); PlayerPrefs.Save(); } }
    public static bool ShowHit2Total     { get => GetBool("DN_ShowHit2Total");     set { SetBool("DN_ShowHit2Total", value); PlayerPrefs.Save(); } }
    public static bool ShowHit2Breakdown { get => GetBool("DN_ShowHit2Breakdown"); set { SetBool("DN_ShowHit2Breakdown", value); PlayerPrefs.Save(); } }
    public static bool ShowHit2Kill      { get => GetBool("DN_ShowHit2Kill");      set { SetBool("DN_ShowHit2Kill", value); PlayerPrefs.Save(); } }
    /// <summary>
    /// As with every setter here, each assignment calls PlayerPrefs.Save, so setting many toggles
    /// in a row saves once per property.
    /// </summary>
    public static bool ShowHit2Victims   { get => GetBool("DN_ShowHit2Victims");   set { SetBool("DN_ShowHit2Victims", value); PlayerPrefs.Save(); } }
}
