/*
 * Mod entry point: InitMod initializes DamageController, applies every Harmony patch found in this
 * assembly, logs, and then registers the mod's help entry in ModControlRegistry. That entry lists
 * four controls whose status callbacks read DamageController state. Their press actions toggle
 * logging or move the HUD back to its configured default, while the last two only describe console
 * commands.
 */
using DamageNumbersMod;
using DamageNumbersMod.Shared;
using DamageNumbersMod.Data;
using HarmonyLib;
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class ModApi : IModApi
{
    public void InitMod(Mod modInstance)
    {
        DamageController.Initialize();
        var harmony = new HarmonyLib.Harmony("com.yourname.damagenumbers"); 
        // PatchAll applies each HarmonyPatch class in the assembly, including the in-game menu
        // postfix.
        harmony.PatchAll(typeof(ModApi).Assembly); 
        Debug.Log("[DamageNumbers] Mod Initialized and Patches Applied.");
        RegisterUIControls(); 
    }
    private void RegisterUIControls()
    {
        var modControls = new DamageNumbersMod.Shared.ModControlEntry("Damage Numbers (DN)", "Displays detailed damage numbers and DPS.");
        modControls.Controls.Add(new DamageNumbersMod.Shared.ModControl {
            ButtonText = "Verbose Logging", ConsoleCommand = "oblemex_dn_log [on|off]", Description = "Toggles detailed logs in the console for debugging.",
            GetStatusText = () => DamageController.VerboseLogging ? "ON" : "OFF", OnPress = (c) => DamageController.ToggleVerboseLogging()
        });
        // The reset position is the default anchored offset from the HUD's anchor; it does
        // nothing if the HUD has no RectTransform yet.
        modControls.Controls.Add(new DamageNumbersMod.Shared.ModControl {
            ButtonText = "Reset HUD Position", ConsoleCommand = "oblemex_dn_box reset", Description = "Resets the damage display to its default location.",
            GetStatusText = () => "", OnPress = (c) => { 
                var rt = DamageHUD.GetRectTransform();
                if (rt != null) rt.anchoredPosition = new Vector2(DamageNumbersConfig.DefaultHudPositionX, DamageNumbersConfig.DefaultHudPositionY);
            }
        });
        // Status prints the window with two decimals, so 0.5 shows as 0.50s; the empty press
        // action makes this entry report the value only.
        modControls.Controls.Add(new DamageNumbersMod.Shared.ModControl {
            ButtonText = "Merge Window (All Weapons)", ConsoleCommand = "oblemex_dn_smw <seconds>", Description = "Adjust time to group hits from any weapon.",
            GetStatusText = () => $"{DamageController.UniversalMergeWindow:F2}s", OnPress = (c) => {}
        });
        modControls.Controls.Add(new DamageNumbersMod.Shared.ModControl {
            ButtonText = "Toggle HUD Components", ConsoleCommand = "dnhud <element>", Description = "Toggles individual parts of each HUD line (e.g., dps_label, hit1_total, molo2_kill). Type 'dnhud' in console for a full list of elements.",
            GetStatusText = () => "", OnPress = (c) => {}
        });
        // A second InitMod call builds an entry with the same name, which the registry ignores.
        DamageNumbersMod.Shared.ModControlRegistry.RegisterControls(modControls);
    }
}
