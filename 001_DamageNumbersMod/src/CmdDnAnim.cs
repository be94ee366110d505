/*
 * Handles the zmod_dn_anim console command (alias dnanim), which switches one of six
 * per-damage-type animation flags in DNSettings on or off. Execute checks the argument count and
 * lower-cases the type and the optional state word. It then maps the type to a getter/setter
 * lambda pair for the matching DNSettings property and hands that pair to ToggleSetting, which
 * writes the new value and echoes it to the console.
 */
using System.Collections.Generic;
using UnityEngine;

public class CmdDnAnim : IConsoleCommand {
    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    public bool AllowedInMainMenu => true;
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.All;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.All;
    public bool CanExecuteForDevice => true;
    public string PrimaryCommand => "zmod_dn_anim";
    public string[] GetCommands() => new string[] { PrimaryCommand, "dnanim" };
    public string GetDescription() => "DN: Toggles custom animations for damage types.";
    public string GetHelp() => "Usage: dnanim <type> [on|off]\nTypes: bleed, fire, robo, explosive, bow, shotgun";

    public void Execute(List<string> _params, CommandSenderInfo _senderInfo) {
        // Exactly one or two arguments are accepted; zero, or three or more, print the usage text
        // and change nothing.
        if (_params.Count < 1 || _params.Count > 2) {
            SdtdConsole.Instance.Output(GetHelp());
            return;
        }

        // Lower-casing makes both the type and the state word case-insensitive, so "Fire" and
        // "FIRE" both match the "fire" case.
        string type = _params[0].ToLower();
        bool? force = null;

        // A second word other than on/true/off/false leaves force null, so the flag is toggled
        // exactly as if no state had been given.
        if (_params.Count == 2) {
            switch (_params[1].ToLower()) {
                case "on":
                case "true":
                    force = true;
                    break;
                case "off":
                case "false":
                    force = false;
                    break;
            }
        }

        // The aliases trap and crossbow reach the same flags as robo and bow, although the help
        // text lists only the primary names.
        switch (type) {
            case "bleed":
                ToggleSetting(() => DNSettings.UseBleedAnimation, (v) => DNSettings.UseBleedAnimation = v, "Bleed (Drip) Animation", force);
                break;
            case "fire":
                ToggleSetting(() => DNSettings.UseFireAnimation, (v) => DNSettings.UseFireAnimation = v, "Fire (Wisp) Animation", force);
                break;
            case "robo":
            case "trap":
                ToggleSetting(() => DNSettings.UseRoboAnimation, (v) => DNSettings.UseRoboAnimation = v, "Robo/Trap (Zap) Animation", force);
                break;
            case "explosive":
                ToggleSetting(() => DNSettings.UseExplosiveAnimation, (v) => DNSettings.UseExplosiveAnimation = v, "Explosive (Pop) Animation", force);
                break;
            case "bow":
            case "crossbow":
                ToggleSetting(() => DNSettings.UseBowAnimation, (v) => DNSettings.UseBowAnimation = v, "Bow (Zoom) Animation", force);
                break;
            case "shotgun":
                ToggleSetting(() => DNSettings.UseShotgunAnimation, (v) => DNSettings.UseShotgunAnimation = v, "Shotgun (Burst) Animation", force);
                break;
            default:
                SdtdConsole.Instance.Output($"Unknown type: '{type}'.");
                SdtdConsole.Instance.Output(GetHelp());
                break;
        }
    }

    /// <summary>
    /// A parsed state is written as is; otherwise the current value is read and inverted, e.g.
    /// UseFireAnimation true with no state word becomes false and prints "OFF".
    /// </summary>
    private void ToggleSetting(System.Func<bool> getter, System.Action<bool> setter, string name, bool? force) {
        bool next = force.HasValue ? force.Value : !getter();
        setter(next);
        SdtdConsole.Instance.Output($"[DamageNumbers] {name} set to: {(next ? "ON" : "OFF")}");
    }
}
