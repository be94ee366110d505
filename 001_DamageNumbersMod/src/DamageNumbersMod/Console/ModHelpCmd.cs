/*
 * Console command that prints the help text built by ModControlRegistry to the console line by
 * line. It accepts three aliases, ignores its parameters, runs on the client and requires
 * permission level zero. It is also allowed from the main menu on the listed desktop and console
 * platforms.
 */
using System;
using System.Collections.Generic;
using DamageNumbersMod.Shared;

namespace DamageNumbersMod.Console
{
    public class ModHelpCmd : IConsoleCommand
    {
        public string[] GetCommands() => new string[] { "z_master_modhelp", "modhelp", "helpmod" };
        public string GetDescription() => "MODS: Displays help for all installed mods that use this system."; 
        public string GetHelp() => "Displays a detailed list of commands and UI options for mods.";
        public bool IsExecuteOnClient => true;
        public int DefaultPermissionLevel => 0;
        public bool AllowedInMainMenu => true;
        public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;
        public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.StandaloneWindows | Platform.DeviceFlag.StandaloneLinux | Platform.DeviceFlag.StandaloneOSX | Platform.DeviceFlag.XBoxSeriesS | Platform.DeviceFlag.XBoxSeriesX | Platform.DeviceFlag.PS5;

        public void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            string helpText = ModControlRegistry.GetAllModHelp();
            // StringSplitOptions.None keeps empty pieces, so blank lines in the help survive and
            // the trailing newline from AppendLine prints one final empty line.
            string[] lines = helpText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (var line in lines) { SdtdConsole.Instance.Output(line); }
        }

        public string PrimaryCommand => "modhelp";
    }
}
