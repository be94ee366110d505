/*
 * Handles the zmod_dn_showtype console command (alias dnshowtype), which turns the display of one
 * damage type's numbers on or off through a visibility flag in DNSettings. It follows the same
 * parse-then-dispatch shape as the animation command: an argument count check, a case-insensitive
 * type and optional state word, then a getter/setter pair passed to ToggleSetting, which writes
 * and reports the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CmdDnShowType : IConsoleCommand {
    public bool IsExecuteOnClient => true;
    public int DefaultPermissionLevel => 0;
    public bool AllowedInMainMenu => true;
    public string[] GetCommands() => new string[] { PrimaryCommand, "dnshowtype" };
    public string GetDescription() => "DN: Toggles visibility for damage types.";
    public string GetHelp() => "Usage: dnshowtype <type> [on|off]\nTypes: default, bleed, fire, robo, explosive";
    public Platform.DeviceFlag AllowedDeviceTypes => Platform.DeviceFlag.All;
    public Platform.DeviceFlag AllowedDeviceTypesClient => Platform.DeviceFlag.All;
    public bool CanExecuteForDevice => true;
    public string PrimaryCommand => "zmod_dn_showtype";

    public void Execute(List<string> _params, CommandSenderInfo _senderInfo) {
        // Only one or two arguments are valid; anything else prints the usage text and leaves
        // every flag untouched.
        if (_params.Count < 1 || _params.Count > 2) {
            SdtdConsole.Instance.Output(GetHelp());
            return;
        }

        string type = _params[0].ToLower();
        bool? force = null;
        if (_params.Count == 2) {
            string val = _params[1].ToLower();
            // Unrecognised state words fall through both branches, leaving force null and
            // therefore toggling the flag.
            if (val == "on" || val == "true") force = true;
            else if (val == "off" || val == "false") force = false;
        }

        switch (type) {
            // The "default" type governs ShowDefaultDamage; "trap" is an unlisted alias for robo.
            case "default":
                ToggleSetting(() => DNSettings.ShowDefaultDamage, (v) => DNSettings.ShowDefaultDamage = v, "Default Damage", force);
                break;
            case "bleed":
                ToggleSetting(() => DNSettings.ShowBleedDamage, (v) => DNSettings.ShowBleedDamage = v, "Bleed Damage", force);
                break;
            case "fire":
                ToggleSetting(() => DNSettings.ShowFireDamage, (v) => DNSettings.ShowFireDamage = v, "Fire Damage", force);
                break;
            case "robo":
            case "trap":
                ToggleSetting(() => DNSettings.ShowRoboDamage, (v) => DNSettings.ShowRoboDamage = v, "Robo/Trap Damage", force);
                break;
            case "explosive":
                ToggleSetting(() => DNSettings.ShowExplosiveDamage, (v) => DNSettings.ShowExplosiveDamage = v, "Explosive Damage", force);
                break;
            default:
                SdtdConsole.Instance.Output($"Unknown type: '{type}'.");
                SdtdConsole.Instance.Output(GetHelp());
                break;
        }
    }

    /// <summary>
    /// Writes the parsed state if there is one, else the inverse of the getter, then reports it;
    /// e.g. ShowBleedDamage false with "on" becomes true and prints "Bleed Damage visibility set
    /// to: ON".
    /// </summary>
    private void ToggleSetting(System.Func<bool> getter, System.Action<bool> setter, string name, bool? force) {
        bool next = force.HasValue ? force.Value : !getter();
        setter(next);
        SdtdConsole.Instance.Output($"[DamageNumbers] {name} visibility set to: {(next ? "ON" : "OFF")}");
    }
}
