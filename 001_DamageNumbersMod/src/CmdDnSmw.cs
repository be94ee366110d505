/*
 * Console command that reads or sets the merge window, in seconds, that DamageController uses for
 * all weapons. It keeps DamageController.UniversalMergeWindow and DNSettings.MergeWindow equal. No
 * arguments prints the current and default values, reset restores the configured default, and a
 * number is clamped and written to both.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CmdDnSmw : IConsoleCommand
{
    public string PrimaryCommand => "oblemex_dn_smw";
    public string[] GetCommands() => new string[] { "oblemex_dn_smw", "dnsmw" };
    public string GetDescription() => "DN: Sets the universal damage merge window for all weapons.";
    public string GetHelp() => "Usage: oblemex_dn_smw <seconds> OR oblemex_dn_smw reset";
    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    public bool AllowedInMainMenu => true;
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public bool CanExecuteForDevice => true;

    public void Execute(List<string> _params, CommandSenderInfo _senderInfo)
    {
        // Values are printed with three decimals, so a window of 0.25 shows as 0.250s.
        if (_params.Count == 0)
        {
            SdtdConsole.Instance.Output($"Current UniversalMergeWindow: {DamageController.UniversalMergeWindow:F3}s. " +
                                      $"Default: {DamageNumbersConfig.DefaultUniversalMergeWindow:F3}s.");
            return;
        }

        string param = _params[0].ToLower();
        if (param == "reset")
        {
            // The live controller value and the stored setting are both written so they stay
            // equal.
            DamageController.UniversalMergeWindow = DamageNumbersConfig.DefaultUniversalMergeWindow;
            DNSettings.MergeWindow = DamageNumbersConfig.DefaultUniversalMergeWindow;
            SdtdConsole.Instance.Output($"[DamageNumbers] UniversalMergeWindow reset to default: {DamageController.UniversalMergeWindow:F3}s.");
        }
        else if (float.TryParse(_params[0], NumberStyles.Any, CultureInfo.InvariantCulture, out float newTime))
        {
            // The window is held between 0.01 and 5 seconds: 10 becomes 5.000s, and 0 or a
            // negative value becomes 0.010s.
            newTime = Mathf.Clamp(newTime, 0.01f, 5f);
            DamageController.UniversalMergeWindow = newTime;
            DNSettings.MergeWindow = newTime;
            SdtdConsole.Instance.Output($"[DamageNumbers] UniversalMergeWindow set to: {DamageController.UniversalMergeWindow:F3}s.");
        }
        else
        {
            // Neither value is touched when the argument is neither a number nor reset.
            SdtdConsole.Instance.Output($"Invalid value '{_params[0]}'. Must be a number or 'reset'.");
        }
    }
}
