/*
 * Adds a mod options view to the in-game menu: a Harmony postfix on the menu window's OnOpen hooks
 * up a button that opens a mod options panel and a back button inside that panel. Both handlers
 * find the enclosing menu window from the sender and call UpdateVisibility with opposite flags.
 * That method hides or shows the vanilla buttons and the panel by toggling view visibility. Errors
 * during hookup are logged rather than breaking the menu.
 */
using HarmonyLib;
using System;
using UnityEngine;

namespace DamageNumbersMod.Harmony
{
    [HarmonyPatch(typeof(XUiC_InGameMenuWindow))]
    public static class Patch_InGameMenu_ModOptions
    {
        [HarmonyPostfix]
        [HarmonyPatch("OnOpen")]
        public static void OnOpen_Postfix(XUiC_InGameMenuWindow __instance)
        {
            try {
                if (__instance.GetChildById("btnModMasterOptions") is XUiC_SimpleButton modBtn) {
                    // OnOpen runs on every menu open, so unsubscribing first keeps exactly one
                    // handler attached instead of adding one more per open.
                    modBtn.OnPressed -= OnPress_ShowModMenu; modBtn.OnPressed += OnPress_ShowModMenu;
                }
                
                XUiController modPanel = __instance.GetChildById("mod_options_panel");
                if (modPanel != null) {
                    if (modPanel.GetChildById("btnModOptions_Back") is XUiC_SimpleButton backBtn) {
                        backBtn.OnPressed -= OnPress_BackToVanillaMenu; backBtn.OnPressed += OnPress_BackToVanillaMenu;
                    }
                }
                // Each open starts from the vanilla buttons with the panel hidden.
                UpdateVisibility(__instance, false);
            } catch(Exception ex) { Debug.LogError($"[ModOptions] Error in OnOpen: {ex}"); }
        }

        private static void OnPress_ShowModMenu(XUiController sender, int args) => 
            UpdateVisibility(sender.GetParentByType<XUiC_InGameMenuWindow>(), true);

        private static void OnPress_BackToVanillaMenu(XUiController sender, int args) => 
            UpdateVisibility(sender.GetParentByType<XUiC_InGameMenuWindow>(), false);

        private static void UpdateVisibility(XUiC_InGameMenuWindow window, bool showModOptions)
        {
            if (window == null) return;
            SetControllerVisibility(window.GetChildById("btnInvite"), !showModOptions);
            SetControllerVisibility(window.GetChildById("btnOptions"), !showModOptions);
            SetControllerVisibility(window.GetChildById("btnExit"), !showModOptions);
            SetControllerVisibility(window.GetChildById("btnModMasterOptions"), !showModOptions);
            
            // Create mode buttons are visible only when NOT in the mod menu AND create mode is enabled
            bool isCreate = GamePrefs.GetBool(EnumGamePrefs.CreativeMenuEnabled);
            SetControllerVisibility(window.GetChildById("btnExportPrefab"), !showModOptions && isCreate);
            SetControllerVisibility(window.GetChildById("btnTpPoi"), !showModOptions && isCreate);

            SetControllerVisibility(window.GetChildById("mod_options_panel"), showModOptions);
        }

        /// <summary>
        /// Controls that are missing or have no view component are skipped, so ids absent from the
        /// layout change nothing.
        /// </summary>
        private static void SetControllerVisibility(XUiController c, bool v) {
            if (c?.ViewComponent != null) c.ViewComponent.IsVisible = v;
        }
    }
}
