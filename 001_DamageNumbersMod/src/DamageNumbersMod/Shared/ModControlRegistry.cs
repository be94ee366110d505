/*
 * Keeps a process-wide list of per-mod help entries, each a name, a description and controls
 * carrying button text, an optional console command, a status callback and a press action.
 * RegisterControls adds an entry unless one with the same name, ignoring case, already exists, and
 * marks the list unsorted. GetAllModHelp sorts by name only when needed and formats every entry
 * into one multi-line text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DamageNumbersMod.Shared
{
    public class ModControl
    {
        public string ButtonText { get; set; }
        public string ConsoleCommand { get; set; }
        public Func<string> GetStatusText { get; set; }
        public Action<XUiController> OnPress { get; set; }
        public string Description { get; set; }
    }

    public class ModControlEntry
    {
        public string ModName { get; set; }
        public string ModDescription { get; set; }
        public List<ModControl> Controls { get; private set; }
        public ModControlEntry(string modName, string modDescription)
        {
            ModName = modName; ModDescription = modDescription; Controls = new List<ModControl>();
        }
    }

    public static class ModControlRegistry
    {
        /// <summary>
        /// Adding through RegisterControls is what applies the name check and clears isSorted.
        /// </summary>
        public static readonly List<ModControlEntry> RegisteredModControls = new List<ModControlEntry>();
        private static bool isSorted = false;

        public static void RegisterControls(ModControlEntry modControls)
        {
            if (modControls == null) return;
            foreach (var existing in RegisteredModControls) {
                // Example: registering 'damage numbers (dn)' after 'Damage Numbers (DN)' is
                // ignored, so the first entry and its controls stay.
                if (existing.ModName.Equals(modControls.ModName, StringComparison.OrdinalIgnoreCase)) {
                    return; // Already registered by another instance
                }
            }
            RegisteredModControls.Add(modControls);
            isSorted = false;
        }

        public static string GetAllModHelp()
        {
            // An empty registry returns a fixed message instead of just the header.
            if (RegisteredModControls.Count == 0) return "No mod-specific help has been registered.";
            if (!isSorted) {
                RegisteredModControls.Sort((x, y) => string.Compare(x.ModName, y.ModName, StringComparison.OrdinalIgnoreCase));
                isSorted = true;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("--- Mod Console Command & UI Help ---");
            foreach (var entry in RegisteredModControls) {
                // The leading \n adds a blank line before each mod heading.
                sb.AppendLine("\n=== " + entry.ModName + " ===");
                sb.AppendLine(entry.ModDescription);
                if (entry.Controls.Count > 0) {
                    sb.AppendLine("Available Options / Commands:");
                    foreach (var control in entry.Controls) {
                        sb.AppendLine("  - " + control.ButtonText + ": " + control.Description);
                        // Controls without a console command print only their text line.
                        if (!string.IsNullOrEmpty(control.ConsoleCommand)) {
                            sb.AppendLine("    (Console: " + control.ConsoleCommand + ")");
                        }
                    }
                }
            }
            return sb.ToString();
        }
    }
}
