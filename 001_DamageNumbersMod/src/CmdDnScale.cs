/*
 * Console command that sets the scale multipliers for the fixed HUD and for the floating damage
 * text, both stored in DNSettings. The word reset writes 1.0 to both. Otherwise it needs a target
 * word and a number, which is parsed with the invariant culture and clamped before being given to
 * the chosen target.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CmdDnScale : IConsoleCommand
{
    public string[] GetCommands() => new string[] { "oblemex_dn_scale", "dnscale" };
    public string GetDescription() => "DN: Adjusts the scale of the HUD and floating numbers.";
    public string GetHelp() => "Usage:\n" +
                               "  dnscale hud <scale> | dnscale floaty <scale> | dnscale reset\n" +
                               "  (Scale is a multiplier, e.g., 1.0 is default, 0.8 is smaller)";

    public string PrimaryCommand => "dnscale";
    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    public bool AllowedInMainMenu => true;
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public bool CanExecuteForDevice => true;

    public void Execute(List<string> _params, CommandSenderInfo _senderInfo)
    {
        if (_params.Count < 1)
        {
            SdtdConsole.Instance.Output(GetHelp());
            return;
        }

        string target = _params[0].ToLower();

        if (target == "reset")
        {
            SetHudScale(1.0f);
            SetFloatyScale(1.0f);
            SdtdConsole.Instance.Output("[DamageNumbers] Both HUD and Floaty Text scales reset to 100%.");
            return;
        }

        // Every form other than reset needs exactly two arguments, so dnscale hud alone prints
        // help.
        if (_params.Count != 2)
        {
            SdtdConsole.Instance.Output(GetHelp());
            return;
        }

        // The number is parsed before the target word is checked, so dnscale foo abc reports an
        // invalid scale while dnscale foo 1 ends in the help text.
        if (!float.TryParse(_params[1], NumberStyles.Any, CultureInfo.InvariantCulture, out float newScale))
        {
            SdtdConsole.Instance.Output($"Invalid scale value: '{_params[1]}'. Please use a number.");
            return;
        }

        // Clamping keeps the multiplier between 0.2 and 3.0, so 5 becomes 3.0 and 0.05 becomes
        // 0.2. The P0 format then prints it as a whole percentage, so 0.85 shows as 85 percent.
        newScale = Mathf.Clamp(newScale, 0.2f, 3.0f);

        if (target == "hud")
        {
            SetHudScale(newScale);
            SdtdConsole.Instance.Output($"[DamageNumbers] Static HUD scale set to {newScale:P0}.");
        }
        else if (target == "floaty" || target == "float")
        {
            SetFloatyScale(newScale);
            SdtdConsole.Instance.Output($"[DamageNumbers] Floating Text scale set to {newScale:P0}.");
        }
        else
        {
            SdtdConsole.Instance.Output(GetHelp());
        }
    }

    /// <summary>
    /// The setting is written before DamageHUD.ApplyScale is called, so that call runs with the new
    /// value already in place.
    /// </summary>
    private void SetHudScale(float scale)
    {
        DNSettings.HudScale = scale;
        DamageHUD.ApplyScale();
    }

    /// <summary>
    /// Only the stored setting changes here; unlike SetHudScale, no apply call follows.
    /// </summary>
    private void SetFloatyScale(float scale)
    {
        DNSettings.FloatyScale = scale;
    }
}
