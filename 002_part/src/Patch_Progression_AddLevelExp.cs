using System.Collections.Generic;
using System.Collections;
using HarmonyLib;
using UnityEngine;

[HarmonyPatch(typeof(Progression), "AddLevelExp")]
public class Patch_Progression_AddLevelExp
{
    // Track last-seen level per Progression instance
    static readonly Dictionary<Progression, int> seen = new Dictionary<Progression, int>();

    static void Postfix(Progression __instance)
    {
        // local player only
        EntityPlayerLocal localPlayer = __instance.parent as EntityPlayerLocal;
        if (localPlayer == null) return;

        // Read after AddLevelExp has run, so this is the level after the gain.
        int nowLvl = __instance.Level;

        // first time we see this instance, seed it so login / late init won't reward
        if (!seen.TryGetValue(__instance, out int prevLvl))
        {
            // Seeding without rewarding means the first level seen only sets the baseline.
            seen[__instance] = nowLvl;
            return;
        }

        // reward 2 skill points for crossing each multiple of 10 (works for multi-level jumps)
        if (nowLvl > prevLvl)
        {
            // Walking each level means a jump from 19 to 31 pays at 20 and 30, giving 4 points.
            for (int lvl = prevLvl + 1; lvl <= nowLvl; lvl++)
            {
                if (lvl % 10 == 0)
                {
                    __instance.SkillPoints += 2;

                    // coroutine to show milestone message and play sound with delay
                    localPlayer.StartCoroutine(ShowMilestoneTooltipAndSoundDelayed(localPlayer, lvl));
                }
            }
        }

        // update stored level
        seen[__instance] = nowLvl;
    }

    /// <summary>
    /// Each milestone starts its own coroutine, so several fire together after the same delay.
    /// </summary>
    private static IEnumerator ShowMilestoneTooltipAndSoundDelayed(EntityPlayerLocal player, int lvl)
    {
        // 5 second delay
        yield return new WaitForSeconds(5f);

        // Show message near XP bar (tooltip) with vanilla icon
        GameManager.ShowTooltip(player, $"Bonus Skill Points! Level {lvl} milestone reached!", "", "ui_game_symbol_xp");

        // Actually play sound
        player.PlayOneShot("ui_challenge_complete");
    }
}
