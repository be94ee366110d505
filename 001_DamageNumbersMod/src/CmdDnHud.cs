/*
 * Console command that shows, hides or flips one HUD element by name, each backed by a boolean
 * property on DisplaySettings. Execute first checks the argument count and an optional state word,
 * turning on/true and off/false into a forced value and leaving toggle or a missing state as null.
 * It then maps the lowercased element name to a getter and setter pair for that property and hands
 * both to ToggleSetting, which picks the new value and prints it. An unrecognised name prints an
 * error followed by the full help text.
 */
using System.Collections.Generic;

public class CmdDnHud : IConsoleCommand
{
    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    public bool AllowedInMainMenu => true;
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public bool CanExecuteForDevice => true;
    public string PrimaryCommand => "oblemex_dn_hud";

    public string[] GetCommands() => new string[] { "oblemex_dn_hud", "dnhud" };
    public string GetDescription() => "DN: Toggles the visibility of individual HUD elements.";
    /// <summary>
    /// The help text lists the accepted element names, and each must match a case label in
    /// Execute's switch; the switch also accepts dps_value as an alias that is not listed here.
    /// </summary>
    public string GetHelp() =>
        $"Usage: dnhud <element> [on|off|toggle]\n" +
        $"Elements: \n" +
        $"dps_label, dps_val, dps_time\n" +
        $"robo_label, robo_total, robo_break, robo_kill\n" +
        $"molo1_label, molo1_total, molo1_break, molo1_kill\n" +
        $"molo2_label, molo2_total, molo2_break, molo2_kill\n" +
        $"hit1_label, hit1_total, hit1_break, hit1_kill, hit1_victims\n" +
        $"hit2_label, hit2_total, hit2_break, hit2_kill, hit2_victims";

    public void Execute(List<string> _params, CommandSenderInfo _senderInfo)
    {
        // Zero arguments or more than two print the help text and change nothing; a single
        // argument means toggle.
        if (_params.Count == 0 || _params.Count > 2)
        { SdtdConsole.Instance.Output(GetHelp()); return; }

        string element = _params[0].ToLower();
        bool? forceState = null;

        // The state word is checked before the element name, so dnhud foo bar reports the invalid
        // state rather than the unknown element.
        if (_params.Count == 2)
        {
            switch (_params[1].ToLower())
            {
                case "on": case "true":
                    forceState = true;
                    break;
                case "off": case "false":
                    forceState = false;
                    break;
                // toggle leaves forceState null, which ToggleSetting treats the same as giving no
                // state at all.
                case "toggle":
                    break;
                default:
                    SdtdConsole.Instance.Output($"Invalid state: '{_params[1]}'. Use 'on', 'off', or 'toggle'.");
                    return;
            }
        }

        // Each case passes lambdas instead of the value itself so ToggleSetting can read the
        // current state and write the new one on the same DisplaySettings property; adding an
        // element needs a case here and a matching entry in the help text.
        switch (element)
        {
            // DPS
            case "dps_label": ToggleSetting(() => DisplaySettings.ShowDpsLabel, v => DisplaySettings.ShowDpsLabel = v, "DPS Label", forceState); break;
            case "dps_val": case "dps_value": ToggleSetting(() => DisplaySettings.ShowDpsValue, v => DisplaySettings.ShowDpsValue = v, "DPS Value", forceState); break;
            case "dps_time": ToggleSetting(() => DisplaySettings.ShowDpsTimeSpan, v => DisplaySettings.ShowDpsTimeSpan = v, "DPS Time Span", forceState); break;
            // Robo
            case "robo_label": ToggleSetting(() => DisplaySettings.ShowRoboLabel, v => DisplaySettings.ShowRoboLabel = v, "Robo Label", forceState); break;
            case "robo_total": ToggleSetting(() => DisplaySettings.ShowRoboTotal, v => DisplaySettings.ShowRoboTotal = v, "Robo Total", forceState); break;
            case "robo_break": ToggleSetting(() => DisplaySettings.ShowRoboBreakdown, v => DisplaySettings.ShowRoboBreakdown = v, "Robo Breakdown", forceState); break;
            case "robo_kill": ToggleSetting(() => DisplaySettings.ShowRoboKill, v => DisplaySettings.ShowRoboKill = v, "Robo Kill Icon", forceState); break;
            // Molo1
            case "molo1_label": ToggleSetting(() => DisplaySettings.ShowMolo1Label, v => DisplaySettings.ShowMolo1Label = v, "Molo1 Label", forceState); break;
            case "molo1_total": ToggleSetting(() => DisplaySettings.ShowMolo1Total, v => DisplaySettings.ShowMolo1Total = v, "Molo1 Total", forceState); break;
            case "molo1_break": ToggleSetting(() => DisplaySettings.ShowMolo1Breakdown, v => DisplaySettings.ShowMolo1Breakdown = v, "Molo1 Breakdown", forceState); break;
            case "molo1_kill": ToggleSetting(() => DisplaySettings.ShowMolo1Kill, v => DisplaySettings.ShowMolo1Kill = v, "Molo1 Kill Icon", forceState); break;
            // Molo2
            case "molo2_label": ToggleSetting(() => DisplaySettings.ShowMolo2Label, v => DisplaySettings.ShowMolo2Label = v, "Molo2 Label", forceState); break;
            case "molo2_total": ToggleSetting(() => DisplaySettings.ShowMolo2Total, v => DisplaySettings.ShowMolo2Total = v, "Molo2 Total", forceState); break;
            case "molo2_break": ToggleSetting(() => DisplaySettings.ShowMolo2Breakdown, v => DisplaySettings.ShowMolo2Breakdown = v, "Molo2 Breakdown", forceState); break;
            case "molo2_kill": ToggleSetting(() => DisplaySettings.ShowMolo2Kill, v => DisplaySettings.ShowMolo2Kill = v, "Molo2 Kill Icon", forceState); break;
            // Hit1
            case "hit1_label": ToggleSetting(() => DisplaySettings.ShowHit1Label, v => DisplaySettings.ShowHit1Label = v, "Hit1 Label", forceState); break;
            case "hit1_total": ToggleSetting(() => DisplaySettings.ShowHit1Total, v => DisplaySettings.ShowHit1Total = v, "Hit1 Total", forceState); break;
            case "hit1_break": ToggleSetting(() => DisplaySettings.ShowHit1Breakdown, v => DisplaySettings.ShowHit1Breakdown = v, "Hit1 Breakdown", forceState); break;
            case "hit1_kill": ToggleSetting(() => DisplaySettings.ShowHit1Kill, v => DisplaySettings.ShowHit1Kill = v, "Hit1 Kill Icon", forceState); break;
            case "hit1_victims": ToggleSetting(() => DisplaySettings.ShowHit1Victims, v => DisplaySettings.ShowHit1Victims = v, "Hit1 Victim Count", forceState); break;
            // Hit2
            case "hit2_label": ToggleSetting(() => DisplaySettings.ShowHit2Label, v => DisplaySettings.ShowHit2Label = v, "Hit2 Label", forceState); break;
            case "hit2_total": ToggleSetting(() => DisplaySettings.ShowHit2Total, v => DisplaySettings.ShowHit2Total = v, "Hit2 Total", forceState); break;
            case "hit2_break": ToggleSetting(() => DisplaySettings.ShowHit2Breakdown, v => DisplaySettings.ShowHit2Breakdown = v, "Hit2 Breakdown", forceState); break;
            case "hit2_kill": ToggleSetting(() => DisplaySettings.ShowHit2Kill, v => DisplaySettings.ShowHit2Kill = v, "Hit2 Kill Icon", forceState); break;
            case "hit2_victims": ToggleSetting(() => DisplaySettings.ShowHit2Victims, v => DisplaySettings.ShowHit2Victims = v, "Hit2 Victim Count", forceState); break;

            // Unknown names land here after any state word has already been accepted, and no
            // setting is written.
            default:
                SdtdConsole.Instance.Output($"Unknown HUD element: '{element}'.");
                SdtdConsole.Instance.Output(GetHelp());
                break;
        }
    }

    /// <summary>
    /// Uses the forced state when one is given and otherwise inverts the current value. For
    /// example, with ShowRoboKill true, both dnhud robo_kill off and a plain dnhud robo_kill leave
    /// it false, and a second plain dnhud robo_kill sets it back to true. The confirmation line
    /// reports the value that was written.
    /// </summary>
    private void ToggleSetting(System.Func<bool> getter, System.Action<bool> setter, string settingName, bool? forceState)
    {
        // The getter runs only when forceState is null, because ?? evaluates its right side only
        // for a null left side.
        bool newState = forceState ?? !getter();
        setter(newState);
        SdtdConsole.Instance.Output($"[DamageNumbers] {settingName} visibility set to: {(newState ? "ON" : "OFF")}");
    }
}
