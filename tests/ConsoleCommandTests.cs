/*
 * Runs the damage-numbers console commands through Game.Play, which types each string as a console
 * line into a fresh host process and returns everything printed. Each test checks the command's
 * reply, the HUD lines of the last screen dump, or its floating-number lines. Commands are used
 * under both their long prefixed names and their short aliases, which shows that both forms reach
 * the same setting. Hit lines address a spawned target by its number; the first spawn is 2.
 */
using System.Linq;
using Xunit;

public class ConsoleCommandTests
{
    [Fact]
    public void DnlogOnMakesHitsPrintLogLinesUntilToggledOff()
    {
        // The long name turns logging on and "dnlog toggle" turns it off again, so only the first
        // hit is logged.
        string output = Game.Play("startgame", "spawn 1000", "oblemex_dn_log on", "hit 2 10", "dnlog toggle", "hit 2 11");
        Assert.Contains("[DN_LOG] Reg START: VID=2,Dmg=10", output);
        // The range starts at the OFF message, so any later log line fails the test; if the
        // message is missing, IndexOf gives -1 and the range throws.
        Assert.DoesNotContain("[DN_LOG]", output[output.IndexOf("Verbose logging OFF")..]);
    }

    [Fact]
    public void DnboxShowsMovesAndResetsTheHud()
    {
        // A bare "dnbox" prints the current position, which is the default (400,-100) here.
        string output = Game.Play("startgame", "spawn 1000", "hit 2 10", "dnbox", "dnbox 300 -50", "screen");
        Assert.Contains("Current HUD Position: (400,-100).", output);
        Assert.Contains("HUD at (300, -50)", Game.LastScreen(output));
        // A second run checks that "dnbox reset" moves the HUD back to (400,-100) after a move.
        Assert.Contains("HUD at (400, -100)", Game.LastScreen(Game.Play("startgame", "spawn 1000", "hit 2 10", "dnbox 300 -50", "dnbox reset", "screen")));
    }

    [Fact]
    public void DnhudHidesAnElementFromTheNextHit()
    {
        string output = Game.Play("startgame", "spawn 1000", "oblemex_dn_hud hit1_total off", "hit 2 10", "hit 2 10", "screen");
        // Index 0 is the DPS line. The two hits still merge into 10×2, but the total before "=" is
        // blank.
        Assert.Equal("1:  = 10×2", Game.Hud(output)[1]);
    }

    [Fact]
    public void DnanimShotgunOffMakesShotgunHitsFloatPlainly()
    {
        string output = Game.Play("startgame", "spawn 1000", "zmod_dn_anim shotgun off", "hit 2 10 item=shotgunPump", "screen");
        // With the shotgun animation on, this hit would use ShotgunDamageNumber, as the
        // wrong-arguments test shows.
        Assert.EndsWith("FloatingDamageNumber", Game.LastScreen(output).Split('\n').Single(l => l.StartsWith("number 10 ")));
    }

    [Fact]
    public void DnshowtypeBleedOffShowsNoNumberForBleeding()
    {
        string output = Game.Play("startgame", "spawn 1000", "zmod_dn_showtype bleed off", "hit 2 5 type=Bleeding", "screen");
        // No "number " line at all means a bleeding hit produces no floating number.
        Assert.DoesNotContain("number ", Game.LastScreen(output));
    }

    [Fact]
    public void DnscaleChangesTheHudAndNumberScalesWithinTheirRange()
    {
        // The value 10 is above the HUD maximum, so it is held at 3.00. "floaty 2" doubles the
        // size of the numbers that follow.
        string output = Game.Play("startgame", "spawn 1000", "hit 2 10", "dnscale hud 1.5", "screen", "oblemex_dn_scale hud 10", "dnscale floaty 2", "hit 2 10", "screen");
        Assert.Contains("HUD at (400, -100) scale 1.50:", output);
        Assert.Contains("HUD at (400, -100) scale 3.00:", Game.LastScreen(output));
        // The first hit was drawn at scale 1 (size 0.0206) and the second after "floaty 2"
        // (0.0412), in that order.
        Assert.Matches(@"number 10 .* size 0.0206 .*\nnumber 10 .* size 0.0412 ", Game.LastScreen(output));
        Assert.Contains("scale 1.00:", Game.LastScreen(Game.Play("startgame", "spawn 1000", "hit 2 10", "dnscale hud 2", "dnscale reset", "screen")));
    }

    [Fact]
    public void DnsmwSetsTheMergeWindowWithinItsRange()
    {
        string output = Game.Play("startgame", "spawn 1000", "dnsmw 0.5", "hit 2 10", "wait 1", "hit 2 20", "screen");
        Assert.Equal(["2: 10", "1: 20"], Game.Hud(output)[1..]);
        // After "dnsmw reset" the window is 1.5 s again, so the same hits merge into 30. The final
        // "dnsmw 10" is held at the 5 s maximum.
        output = Game.Play("startgame", "spawn 1000", "oblemex_dn_smw 0.5", "dnsmw reset", "hit 2 10", "wait 1", "hit 2 20", "screen", "dnsmw 10");
        Assert.Equal(["1: 30  = 10×1 + 20×1"], Game.Hud(output)[1..]);
        Assert.Contains("UniversalMergeWindow set to: 5.000s.", output);
    }

    [Fact]
    public void DnshowFillsTheHudWithSampleDataInAGameOnly()
    {
        // Sample data needs a started game but no spawned target.
        string[] hud = Game.Hud(Game.Play("startgame", "oblemex_dn_show", "screen"));
        Assert.Contains("2: 152 ☠", hud);
        Assert.Contains(hud, l => l.StartsWith("Robo: 100"));
        Assert.Contains("'dnshow' can't be used in the main menu.", Game.Play("dnshow"));
    }

    [Fact]
    public void DnresetPutsEverySettingBackToItsDefault()
    {
        // Every setting is changed before zmod_dn_reset. The later hits and the screen then show
        // only default behaviour.
        string output = Game.Play("startgame", "spawn 1000", "dnlog on", "dnbox 10 10", "dnhud hit1_label off", "dnanim fire off",
            "dnshowtype default off", "dnscale hud 2", "dnscale floaty 2", "dnsmw 0.1", "zmod_dn_reset",
            "hit 2 10", "wait 0.5", "hit 2 6 type=Heat source=Internal", "hit 2 20", "screen");
        // Logging was on before the reset, but no hit happened before it, so any log line here
        // would mean the reset failed.
        Assert.DoesNotContain("[DN_LOG]", output);
        Assert.Contains("HUD at (400, -100) scale 1.00:", output);
        // Index 1 holds the internal Heat hit's own line. The 10 and 20 hits, 0.5 s apart, merge
        // within the restored 1.5 s window.
        Assert.Equal("1: 30  = 10×1 + 20×1", Game.Hud(output)[2]);
        Assert.Matches(@"number 10 colour \(1.00, 1.00, 1.00\) .* size 0.0206 .* FloatingDamageNumber", output);
        // The fire animation is back on, so the internal Heat hit floats as WispyDamageNumber.
        Assert.Contains("WispyDamageNumber", output);
    }

    [Fact]
    public void ModhelpListsTheDamageNumbersControlsWithCommandsThatRun()
    {
        string output = Game.Play("z_master_modhelp");
        Assert.Contains("=== Damage Numbers (DN) ===", output);
        // Takes the text inside "(Console: …)" on each help line, dropping the closing
        // parenthesis.
        string[] commands = output.Split('\n').Where(l => l.Contains("(Console: ")).Select(l => l.Split("(Console: ")[1].TrimEnd(')')).ToArray();
        Assert.Equal(["oblemex_dn_log [on|off]", "oblemex_dn_box reset", "oblemex_dn_smw <seconds>", "dnhud <element>"], commands);
        // Three of the listed commands are run as printed to show that none of them is reported as
        // unknown.
        output = Game.Play("startgame", "oblemex_dn_log on", "oblemex_dn_box reset", "oblemex_dn_smw 2");
        Assert.DoesNotContain("Unknown", output);
        Assert.Contains("UniversalMergeWindow set to: 2.000s.", output);
    }

    [Fact]
    public void WrongArgumentsAreReportedAndChangeNothing()
    {
        string output = Game.Play("startgame", "spawn 1000",
            "dnbox x", "dnbox 1 2 3", "dnhud", "dnhud foo off", "dnhud hit1_label maybe", "dnanim", "dnanim foo",
            "dnshowtype bow", "dnscale", "dnscale hud", "dnscale hud big", "dnsmw soon", "dnlog maybe",
            "hit 2 10", "hit 2 10 item=shotgunPump", "screen");
        // Split gives one more piece than there are matches. Both "dnbox x" and "dnbox 1 2 3" must
        // print the box usage.
        Assert.Equal(2, output.Split("Invalid arguments. Usage: oblemex_dn_box <x> <y> OR oblemex_dn_box reset").Length - 1);
        Assert.Contains("Unknown HUD element: 'foo'.", output);
        Assert.Contains("Invalid state: 'maybe'. Use 'on', 'off', or 'toggle'.", output);
        // The usage line is expected exactly twice across the dnanim calls.
        Assert.Equal(2, output.Split("Usage: dnanim <type> [on|off]").Length - 1);
        Assert.Contains("Unknown type: 'foo'.", output);
        Assert.Contains("Unknown type: 'bow'.", output);
        // The dnscale usage line is expected exactly twice across the dnscale calls.
        Assert.Equal(2, output.Split("dnscale hud <scale> | dnscale floaty <scale> | dnscale reset").Length - 1);
        Assert.Contains("Invalid scale value: 'big'. Please use a number.", output);
        Assert.Contains("Invalid value 'soon'. Must be a number or 'reset'.", output);
        Assert.Contains("Usage: dnlog [true|false|toggle]", output);
        // After all the rejected commands, position, scale and merging keep their defaults.
        Assert.Contains("HUD at (400, -100) scale 1.00:", output);
        Assert.Equal(["2: 10", "1: 10"], Game.Hud(output)[1..]);
        Assert.Contains("ShotgunDamageNumber", output);
    }
}
