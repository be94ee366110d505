/*
 * Console command that switches verbose logging through DamageController.ToggleVerboseLogging,
 * passing true or false to force a state and null to flip it.
 */
using System.Collections.Generic;

public class CmdDnLog : IConsoleCommand
{
    public string[] GetCommands() => new string[] { "oblemex_dn_log", "dnlog" };
    public string GetDescription() => "DN: Toggles verbose logging for debugging.";
    public string GetHelp() => "Usage: oblemex_dn_log [true|false|toggle]";
    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    public bool AllowedInMainMenu => true;
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public bool CanExecuteForDevice => true;
    public string PrimaryCommand => "oblemex_dn_log";

    public void Execute(List<string> _params, CommandSenderInfo _senderInfo)
    {
        // With no arguments the call is made with null, the same as the toggle word, so dnlog
        // alone flips the current setting.
        if (_params.Count == 0)
        {
            DamageController.ToggleVerboseLogging(null);
        }
        else
        {
            // Only the first argument is read, with on and off accepted as synonyms of true and
            // false. Words after it are ignored, so dnlog on extra still enables logging. An
            // unrecognised word prints usage without changing anything.
            string arg = _params[0].ToLower();
            if (arg == "true" || arg == "on") DamageController.ToggleVerboseLogging(true);
            else if (arg == "false" || arg == "off") DamageController.ToggleVerboseLogging(false);
            else if (arg == "toggle") DamageController.ToggleVerboseLogging(null);
            else SdtdConsole.Instance.Output("Usage: dnlog [true|false|toggle]");
        }
    }
}
