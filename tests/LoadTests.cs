/*
 * Checks that both mods load and that dnlog reports each new state, even from the main menu.
 */
using Xunit;

public class LoadTests
{
    [Fact]
    public void BothModsLoadAndDnlogReportsEachNewState()
    {
        string output = Game.Play("dnlog on", "dnlog off");
        Assert.Contains("Loaded mod Damage Numbers", output);
        Assert.Contains("Loaded mod Skill Point Milestones", output);
        // The two replies must appear on consecutive lines.
        Assert.Contains("[DamageNumbers] Verbose logging ON.\n[DamageNumbers] Verbose logging OFF.", output);
    }
}
