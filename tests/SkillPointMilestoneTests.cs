/*
 * Checks the milestone mod. The "xp" command gains experience, the host prints the level and skill
 * point total, and each multiple of ten crossed pays two points with a tooltip and sound 5 s
 * later.
 */
using Xunit;

public class SkillPointMilestoneTests
{
    static int Count(string output, string text) => output.Split(text).Length - 1;

    [Fact]
    public void EachTenCrossedPaysTwoPointsWithATooltipAndSoundFiveSecondsLater()
    {
        // 700 xp reaches level 8 and only sets the baseline. The next gains cross 10, then 20 and
        // 30, for totals of 2 and 6.
        string output = Game.Play("startgame", "xp 700", "xp 200", "xp 2000", "wait 4.9", "screen", "wait 0.1");
        Assert.Contains("level 8, skill points 0\nlevel 10, skill points 2\nlevel 30, skill points 6", output);
        // At 4.9 s no tooltip has appeared yet. The last 0.1 s brings all three.
        Assert.DoesNotContain("TOOLTIP", output[..output.IndexOf("--- screen")]);
        foreach (var level in new[] { 10, 20, 30 })
            Assert.Contains($"TOOLTIP [ui_game_symbol_xp] Bonus Skill Points! Level {level} milestone reached!\nSOUND ui_challenge_complete", output);
        Assert.Equal(3, Count(output, "TOOLTIP"));
    }

    [Fact]
    public void TheFirstGainOnlySetsTheBaselineAndLevelsBetweenTensPayNothing()
    {
        // The first gain crosses level 10 but pays nothing, and levels 14 and 19 cross no new ten.
        string output = Game.Play("startgame", "xp 1000", "xp 300", "xp 500", "wait 6");
        Assert.Contains("level 11, skill points 0\nlevel 14, skill points 0\nlevel 19, skill points 0", output);
        Assert.Equal(0, Count(output, "TOOLTIP"));
        Assert.Contains("level 20, skill points 2", Game.Play("startgame", "xp 1000", "xp 900"));
    }
}
