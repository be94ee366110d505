/*
 * Handles the zmod_dn_reset console command (alias dnreset) and restores defaults in two layers.
 * DNSettings.ResetAll resets the persisted settings, then the runtime state held elsewhere is
 * reset: the HUD's position and scale, the DamageController merge window and verbose logging. A
 * confirmation is printed at the end.
 */
using UnityEngine;

public class CmdDnReset : IConsoleCommand {
    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    public bool AllowedInMainMenu => true;
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.All;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.All;
    public bool CanExecuteForDevice => true;
    public string PrimaryCommand => "zmod_dn_reset";
    public string[] GetCommands() => new string[] { PrimaryCommand, "dnreset" };
    public string GetDescription() => "DN: Resets all Damage Numbers settings to their default values.";
    public string GetHelp() => "Usage: dnreset";

    /// <summary>
    /// Arguments are ignored, so "dnreset anything" behaves like plain dnreset.
    /// </summary>
    public void Execute(System.Collections.Generic.List<string> _params, CommandSenderInfo _senderInfo) {
        // 1. Reset Persistence
        DNSettings.ResetAll();

        // 2. Reset Runtime values
        var rect = DamageHUD.GetRectTransform();
        // With no HUD rect the position and scale step is skipped, while the merge window and
        // logging resets below still run.
        if (rect != null) {
            rect.anchoredPosition = new Vector2(DamageNumbersConfig.DefaultHudPositionX, DamageNumbersConfig.DefaultHudPositionY);
            DamageHUD.ApplyScale();
        }

        DamageController.UniversalMergeWindow = DamageNumbersConfig.DefaultUniversalMergeWindow;
        DamageController.ToggleVerboseLogging(false);

        // 3. Output Feedback
        SdtdConsole.Instance.Output("[DamageNumbers] All settings have been restored to their default values.");
    }
}
