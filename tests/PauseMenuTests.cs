/*
 * Checks the pause menu and the mod-options panel it opens. Menu collects the button and label
 * lines of the last screen, and Caption picks the one line for an id. Tests press buttons by id
 * and then read captions, the HUD and numbers to confirm each change and its bounds.
 */
using System.Linq;
using Xunit;

public class PauseMenuTests
{
    /// <summary>
    /// These four game buttons are expected in this order.
    /// </summary>
    static readonly string[] GameButtons =
        ["button btnInvite: Invite Friends", "button btnOptions: Options", "button btnExit: Exit to Main Menu", "button btnModMasterOptions: Mod Options"];

    static string[] Menu(string output) =>
        Game.LastScreen(output).Split('\n').Where(l => l.StartsWith("button ") || l.StartsWith("label")).ToArray();

    /// <summary>
    /// Single throws when the id is absent or appears more than once.
    /// </summary>
    static string Caption(string output, string id) => Menu(output).Single(l => l.StartsWith($"button {id}: ") || l.StartsWith($"label {id}: "));

    [Fact]
    public void ModOptionsSwapsTheGameButtonsForThePanelAndBackReturns()
    {
        Assert.Equal(GameButtons, Menu(Game.Play("startgame", "menu", "screen")));

        string[] panel = Menu(Game.Play("startgame", "menu", "press btnModMasterOptions", "screen"));
        Assert.Equal("label: Damage Numbers", panel[0]);
        Assert.Equal("button btnModOptions_Back: Back", panel[^1]);
        Assert.DoesNotContain(panel, l => l.Contains("btnInvite") || l.Contains("btnModMasterOptions") || l.Contains("btnExportPrefab"));

        Assert.Equal(GameButtons, Menu(Game.Play("startgame", "menu", "press btnModMasterOptions", "press btnModOptions_Back", "screen")));
        Assert.Equal(GameButtons, Menu(Game.Play("startgame", "menu", "press btnModMasterOptions", "close", "menu", "screen")));
        // The show-test button exists only inside the panel, so pressing it from the game menu is
        // refused.
        Assert.Contains("No visible button 'btnDNShowTest'.", Game.Play("startgame", "menu", "press btnDNShowTest"));
    }

    [Fact]
    public void EachPanelButtonDoesItsWorkAndShowsItsState()
    {
        string output = Game.Play("startgame", "spawn 1000", "menu", "press btnModMasterOptions", "screen");
        Assert.Equal("button btnDNToggleLogging: Verbose Logging: OFF", Caption(output, "btnDNToggleLogging"));
        Assert.Equal("label lblMergeWindow: Current: 1.5s (Default 1.5s)", Caption(output, "lblMergeWindow"));
        Assert.Equal("button btnAnimShotgun: Shotgun Animation (Burst): ON", Caption(output, "btnAnimShotgun"));
        Assert.Equal("button btnToggleHit2Victims: Victims: ON", Caption(output, "btnToggleHit2Victims"));

        output = Game.Play("startgame", "spawn 1000", "menu", "press btnModMasterOptions",
            "press btnDNToggleLogging", "press btnNudgeUp", "press btnNudgeLeft", "press btnToggleHit1Total", "press btnAnimShotgun",
            "press btnIncMergeWindow", "press btnIncHudScale", "press btnDecFloatyScale",
            "hit 2 10", "hit 2 10 item=shotgunPump", "screen");
        Assert.Contains("[DamageNumbers] Verbose logging ON.", output);
        Assert.Contains("[DN_LOG] Reg START", output);
        Assert.Equal("button btnDNToggleLogging: Verbose Logging: ON", Caption(output, "btnDNToggleLogging"));
        // One nudge up and one nudge left move each axis 25 from (400, -100).
        Assert.Equal("label lblCurrentPosition: Position: (375, -75)", Caption(output, "lblCurrentPosition"));
        Assert.Equal("button btnToggleHit1Total: Total: OFF", Caption(output, "btnToggleHit1Total"));
        Assert.Equal("button btnAnimShotgun: Shotgun Animation (Burst): OFF", Caption(output, "btnAnimShotgun"));
        Assert.Equal("label lblMergeWindow: Current: 1.6s (Default 1.5s)", Caption(output, "lblMergeWindow"));
        Assert.Equal("label lblHudScale: Current: 105%", Caption(output, "lblHudScale"));
        Assert.Equal("label lblFloatyScale: Current: 95%", Caption(output, "lblFloatyScale"));
        Assert.Contains("HUD at (375, -75) scale 1.05:", output);
        Assert.Equal(["2: 10", "1:"], Game.Hud(output)[1..]);
        // The floaty scale drops from 100% to 95%, so 0.0206 becomes about 0.0196. With the
        // shotgun animation off, both numbers float plainly.
        Assert.Matches(@"number 10 .* size 0.0196 .* FloatingDamageNumber\r?\nnumber 10 .* size 0.0196 .* FloatingDamageNumber", output);

        Assert.Contains("2: 152 ☠", Game.Hud(Game.Play("startgame", "menu", "press btnModMasterOptions", "press btnDNShowTest", "screen")));
    }

    [Fact]
    public void MergeWindowAndScalesStopAtTheirBounds()
    {
        // Twenty decrements go past every lower bound. Sixty increments from those bounds then go
        // past every upper bound.
        var presses = new[] { "startgame", "menu", "press btnModMasterOptions" }
            .Concat(Enumerable.Repeat("press btnDecMergeWindow", 20)).Concat(Enumerable.Repeat("press btnDecHudScale", 20))
            .Concat(Enumerable.Repeat("press btnDecFloatyScale", 20)).Append("screen")
            .Concat(Enumerable.Repeat("press btnIncMergeWindow", 60)).Concat(Enumerable.Repeat("press btnIncHudScale", 60))
            .Concat(Enumerable.Repeat("press btnIncFloatyScale", 60)).Append("screen").ToArray();
        string output = Game.Play(presses);
        // The text before the last screen holds the first screen, after the decrements.
        string low = output[..output.LastIndexOf("--- screen")];
        Assert.Equal("label lblMergeWindow: Current: 0.1s (Default 1.5s)", Caption(low, "lblMergeWindow"));
        Assert.Equal("label lblHudScale: Current: 20%", Caption(low, "lblHudScale"));
        Assert.Equal("label lblFloatyScale: Current: 10%", Caption(low, "lblFloatyScale"));
        Assert.Equal("label lblMergeWindow: Current: 5.0s (Default 1.5s)", Caption(output, "lblMergeWindow"));
        Assert.Equal("label lblHudScale: Current: 300%", Caption(output, "lblHudScale"));
        Assert.Equal("label lblFloatyScale: Current: 300%", Caption(output, "lblFloatyScale"));
    }

    [Fact]
    public void RestoreDefaultsPutsEverySettingBack()
    {
        string output = Game.Play("startgame", "spawn 1000", "dnlog on", "dnanim bow off", "dnhud dps_label off", "dnsmw 3",
            "menu", "press btnModMasterOptions", "press btnNudgeDown", "press btnDecHudScale", "press btnIncFloatyScale",
            "press btnShowBleed", "press btnToggleHit2Kill", "press btnDNRestoreDefaults", "hit 2 10", "screen");
        Assert.Contains("[DamageNumbers] Verbose logging OFF.", output);
        Assert.DoesNotContain("[DN_LOG]", output);
        Assert.Equal("label lblCurrentPosition: Position: (400, -100)", Caption(output, "lblCurrentPosition"));
        Assert.Equal("label lblMergeWindow: Current: 1.5s (Default 1.5s)", Caption(output, "lblMergeWindow"));
        Assert.Equal("label lblHudScale: Current: 100%", Caption(output, "lblHudScale"));
        Assert.Equal("label lblFloatyScale: Current: 100%", Caption(output, "lblFloatyScale"));
        Assert.Equal("button btnDNToggleLogging: Verbose Logging: OFF", Caption(output, "btnDNToggleLogging"));
        // Only the logging button may read OFF after the restore. The toggles turned off before it
        // read ON again.
        Assert.DoesNotContain(Menu(output), l => l.EndsWith(": OFF") && !l.Contains("btnDNToggleLogging"));
        Assert.Contains("HUD at (400, -100) scale 1.00:", output);
        // The DPS label is restored too, so the first HUD line is the full DPS line.
        Assert.Equal("DPS: 10 / 1.0s", Game.Hud(output)[0]);
    }
}
