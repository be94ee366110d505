/*
 * Checks the HUD text. The DPS line comes first, then lines per hit kind: "1:" for the current
 * hit, "2:" for the one before, Mltv for fire runs and Robo for turrets and traps. A line reads as
 * a total, an optional victim count, then "=" and value×count terms, with ☠ for a kill and ^☠ plus
 * the overkill. Game.Hud strips the rich-text tags before comparing.
 */
using Xunit;

public class HudTests
{
    [Fact]
    public void TwoHitsByOneWeaponMergeIntoOneHit1Line()
    {
        // The hits are 1 s apart, inside the default 1.5 s merge window.
        string output = Game.Play("startgame", "spawn 1000", "hit 2 30", "wait 1", "hit 2 30", "screen");
        Assert.Equal(["DPS: 60 / 1.0s", "1: 60  = 30×2"], Game.Hud(output));
    }

    [Fact]
    public void EachKindOfHitGoesToItsLine()
    {
        // Three explosions on three targets form one line with Vx3, and the terms are listed in
        // ascending order.
        Assert.Equal(["DPS: 150 / 1.0s", "1: 150 (Vx3)  = 40×1 + 50×1 + 60×1"], Game.Hud(Game.Play(
            "startgame", "spawn 1000", "spawn 1000", "spawn 1000",
            "hit 2 60 type=Explosion", "hit 3 50 type=Explosion", "hit 4 40 type=Explosion", "wait 0.1", "screen")));
        // A molotov hit and internal Heat hits, including one with no owner, all add to Mltv¹.
        Assert.Equal(["DPS: 38 / 1.0s", "Mltv¹: 38  = 6×1 + 7×1 + 25×1"], Game.Hud(Game.Play(
            "startgame", "spawn 1000", "hit 2 25 item=thrownAmmoMolotovCocktail type=Heat",
            "hit 2 6 type=Heat source=Internal", "hit 2 7 type=Heat source=Internal owner=none", "screen")));
        Assert.Equal(["DPS: 45 / 1.0s", "Robo: 45  = 15×3"], Game.Hud(Game.Play(
            "startgame", "spawn 1000", "hit 2 15 creator=99", "hit 2 15 item=bladeTrap", "hit 2 15 type=Electrical", "screen")));
        // Hits owned by another entity or by no one leave only a single empty HUD line.
        Assert.Equal([""], Game.Hud(Game.Play("startgame", "spawn 1000", "hit 2 15 owner=77", "hit 2 15 owner=none", "screen")));
    }

    [Fact]
    public void AHitAfterTheMergeWindowOrWithAnotherItemStartsANewHit1()
    {
        string output = Game.Play("startgame", "spawn 1000", "hit 2 10", "wait 1.6", "hit 2 20", "screen",
            "hit 2 30 item=gunPistol", "screen");
        // Cutting at "dealt 30" keeps only the first screen.
        Assert.Equal(["2: 10", "1: 20"], Game.Hud(output[..output.LastIndexOf("dealt 30")])[1..]);
        Assert.Equal(["2: 20", "1: 30"], Game.Hud(output)[1..]);
    }

    [Fact]
    public void MoreThanFiveValuesMergeIntoApproximateGroups()
    {
        string output = Game.Play("startgame", "spawn 1000",
            "hit 2 1", "hit 2 2", "hit 2 3", "hit 2 10", "hit 2 11", "hit 2 20", "hit 2 21", "screen");
        // The seven values become five terms: 1 and 2 join as ≈2×2, and 10 and 11 as ≈10×2. The
        // total stays 68.
        Assert.Equal("1: 68  = ≈2×2 + 3×1 + ≈10×2 + 20×1 + 21×1", Game.Hud(output)[1]);
    }

    [Fact]
    public void AKillShowsTheSkullWithTheOverkillBesideIt()
    {
        string output = Game.Play("startgame", "spawn 100", "spawn 20", "hit 2 40", "hit 3 50", "screen");
        // Target 3 has 20 health and takes 50, so only 20 counts (60 = 40 + 20) and 30 is shown as
        // overkill.
        Assert.Equal("1: 60 (Vx2)  = 20×1 + 40×1 ^☠ 30", Game.Hud(output)[1]);
        // An exact kill shows the skull with no overkill.
        Assert.Equal("1: 20 ☠", Game.Hud(Game.Play("startgame", "spawn 20", "hit 2 20", "screen"))[1]);
    }

    [Fact]
    public void AMolotovRunAfterAPauseMovesTheLastRunToMltv2()
    {
        string output = Game.Play("startgame", "spawn 1000",
            "hit 2 5 type=Heat source=Internal", "wait 21", "hit 2 6 type=Heat source=Internal", "wait 1",
            "hit 2 7 type=Heat source=Internal", "screen");
        // Hits 6 and 7 come after a 21 s pause and start a new run, so the earlier 5 moves to
        // Mltv².
        Assert.Equal(["Mltv²: 5", "Mltv¹: 13  = 6×1 + 7×1"], Game.Hud(output)[1..]);
    }

    [Fact]
    public void HitsOnARecentCorpseAreIgnored()
    {
        string output = Game.Play("startgame", "spawn 20", "hit 2 30", "hit 2 30", "wait 1", "hit 2 30", "screen");
        // All three hits report health 0, but only the first 20 is counted. The later hits on the
        // corpse are ignored.
        Assert.Equal(3, output.Split("health 0").Length - 1);
        Assert.Equal(["DPS: 20 / 1.0s", "1: 20 ^☠ 10"], Game.Hud(output));
    }

    [Fact]
    public void DpsCoversTheLastThirtySecondsAndTheHudHidesAfterThirtyQuietOnes()
    {
        string output = Game.Play("startgame", "spawn 1000", "hit 2 100", "wait 32", "hit 2 10", "screen", "wait 30.5", "screen");
        // The 100 hit is 32 s old, so DPS counts only the 10.
        Assert.Equal(["DPS: 10 / 1.0s", "1: 10"], Game.Hud(output[..output.LastIndexOf("--- screen")]));
        // 30.5 quiet seconds later, the whole HUD is hidden.
        Assert.Contains("Nothing on screen.", Game.LastScreen(output));
    }

    [Fact]
    public void ANewFightClearsDpsAndRoboAndLeavingTheGameClearsAll()
    {
        string output = Game.Play("startgame", "spawn 1000", "hit 2 15 creator=99", "hit 2 20", "threat 2", "wait 0.1", "screen");
        Assert.Equal(["1: 20"], Game.Hud(output));
        output = Game.Play("startgame", "spawn 1000", "hit 2 20", "quitgame", "startgame", "screen", "spawn 100", "hit 4 9", "wait 0.1", "screen");
        // After quitgame and startgame the screen is empty. The new spawn is numbered 4.
        Assert.Contains("Nothing on screen.", Game.LastScreen(output[..output.LastIndexOf("zombie 4")]));
        Assert.Equal("1: 9", Game.Hud(output)[1]);
    }
}
