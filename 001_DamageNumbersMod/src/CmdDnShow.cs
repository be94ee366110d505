/*
 * Console command that calls DamageController.ShowTestDisplay to show the damage display with
 * sample data, so the HUD can be positioned with dnbox without finding an enemy. It refuses to run
 * unless a world exists and the game has started.
 */
using System.Collections.Generic;

public class CmdDnShow : IConsoleCommand
{
    public string[] GetCommands()
    {
        return new string[] { "oblemex_dn_show", "dnshow" };
    }

    public string GetDescription()
    {
        return "DN: Briefly shows the damage display with sample data for positioning.";
    }

    public string GetHelp()
    {
        return "Usage:\n" +
               "  oblemex_dn_show\n" +
               "  (Alias: dnshow)\n" +
               "This command makes the Damage Numbers HUD visible with sample data, allowing you to position it with 'dnbox' without needing to find an enemy.";
    }

    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    /// <summary>
    /// Registration already keeps the command out of the main menu, and Execute still repeats a
    /// world and game-state check at run time.
    /// </summary>
    public bool AllowedInMainMenu => false;
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
    public string PrimaryCommand => "oblemex_dn_show";

    public void Execute(List<string> _params, CommandSenderInfo _senderInfo)
    {
        // The null-conditional covers a missing GameManager or World first. The game-state check
        // runs only when both are present, because || stops at the first true operand.
        if (GameManager.Instance?.World == null || !GameManager.Instance.gameStateManager.IsGameStarted())
        {
            SdtdConsole.Instance.Output("[DamageNumbers] This command can only be used while in a game.");
            return;
        }
        DamageController.ShowTestDisplay();
    }
}
