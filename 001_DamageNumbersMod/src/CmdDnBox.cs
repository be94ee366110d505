/*
 * Console command that reports, resets or changes where the damage HUD sits, by working on the
 * RectTransform returned by DamageHUD. With no arguments it prints the current anchored position.
 * With the single word reset it restores the configured default, and with two numbers it sets the
 * anchored position directly. Anything else prints the usage text, and every branch waits until
 * the HUD transform exists.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CmdDnBox : IConsoleCommand
{
    public string[] GetCommands() => new string[] { "oblemex_dn_box", "dnbox" };
    public string GetDescription() => "DN: Moves the Damage Numbers HUD.";
    public string GetHelp() => "Usage: oblemex_dn_box <x> <y> OR oblemex_dn_box reset";
    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    public bool AllowedInMainMenu => true;
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public bool CanExecuteForDevice => true;
    public string PrimaryCommand => "oblemex_dn_box";

    public void Execute(List<string> _params, CommandSenderInfo _senderInfo)
    {
        RectTransform rectTransform = DamageHUD.GetRectTransform();
        // A null transform means the HUD has not been built yet, so the command stops before any
        // branch can write to it or to the stored settings.
        if (rectTransform == null)
        {
            SdtdConsole.Instance.Output("[DamageNumbers] HUD not initialized.");
            return;
        }

        if (_params.Count == 0)
        {
            SdtdConsole.Instance.Output($"Current HUD Position: ({rectTransform.anchoredPosition.x},{rectTransform.anchoredPosition.y}).");
            return;
        }

        // Only a single argument counts as reset; a lone number such as dnbox 10 matches neither
        // this branch nor the next and falls through to the usage message.
        if (_params.Count == 1 && _params[0].ToLower() == "reset")
        {
            // The default anchored position is written both to the live transform and to the
            // stored settings.
            rectTransform.anchoredPosition = new Vector2(DamageNumbersConfig.DefaultHudPositionX, DamageNumbersConfig.DefaultHudPositionY);
            DNSettings.HudPosX = DamageNumbersConfig.DefaultHudPositionX;
            DNSettings.HudPosY = DamageNumbersConfig.DefaultHudPositionY;
            SdtdConsole.Instance.Output("[DamageNumbers] HUD position reset.");
        }
        else if (_params.Count == 2 &&
                 float.TryParse(_params[0], NumberStyles.Any, CultureInfo.InvariantCulture, out float x) &&
                 float.TryParse(_params[1], NumberStyles.Any, CultureInfo.InvariantCulture, out float y))
        {
            rectTransform.anchoredPosition = new Vector2(x, y);
            DNSettings.HudPosX = DamageNumbersConfig.DefaultHudPositionX; // Keep defaults locked
            DNSettings.HudPosY = DamageNumbersConfig.DefaultHudPositionY;
            SdtdConsole.Instance.Output($"[DamageNumbers] HUD position moved to ({x},{y}).");
        }
        else
        {
            SdtdConsole.Instance.Output("Invalid arguments. " + GetHelp());
        }
    }
}
