/*
 * Checks the floating damage numbers in the last screen dump. Each "number" line gives the text,
 * colour, alpha, size, distance and animation class. Numbers collects these lines, and Number
 * picks the single line for one damage value, so each test gives its hits distinct values.
 * Together the tests cover colour and animation per hit kind, fading, kill values, bow motion and
 * size scaling.
 */
using System.Globalization;
using System.Linq;
using Xunit;

public class FloatingNumberTests
{
    /// <summary>
    /// Colours are printed as red, green and blue components in the range 0 to 1.
    /// </summary>
    const string White = "colour (1.00, 1.00, 1.00)", Yellow = "colour (1.00, 1.00, 0.00)";

    static string[] Numbers(string output) =>
        Game.LastScreen(output).Split('\n').Where(l => l.StartsWith("number ")).ToArray();

    /// <summary>
    /// Single throws when no line, or more than one line, starts with the text.
    /// </summary>
    static string Number(string output, string text) => Numbers(output).Single(l => l.StartsWith($"number {text} "));

    [Fact]
    public void HitsShowTheirNumbersWhichFadeAndGo()
    {
        string shown = Game.Play("startgame", "spawn 100", "hit 2 30", "hit 2 20 type=Bleeding", "wait 0.1", "screen");
        // After 0.1 s the white number has started to fade, with alpha between 0.90 and 0.99.
        Assert.Matches(@"number 30 colour \(1.00, 1.00, 1.00\) alpha 0.9\d .* FloatingDamageNumber", Number(shown, "30"));
        Assert.Matches(@"number 20 colour \(1.00, 0.00, 0.00\) .* DrippingDamageNumber", Number(shown, "20"));

        // The same hits two seconds later leave no number on screen.
        string later = Game.Play("startgame", "spawn 100", "hit 2 30", "hit 2 20 type=Bleeding", "wait 2", "screen");
        Assert.Empty(Numbers(later));
    }

    [Fact]
    public void AKillingHitShowsTheHealthThatWasLeft()
    {
        // Target 2 has 25 health and is hit for 80. The host reports the full 80, but the number
        // shows the 25 that was left.
        string output = Game.Play("startgame", "spawn 25", "hit 2 80", "screen");
        Assert.Contains("dealt 80, health 0", output);
        Assert.Single(Numbers(output));
        Assert.StartsWith("number 25 ", Number(output, "25"));
    }

    [Fact]
    public void HeadshotsAndShotgunCritsAreYellow()
    {
        string output = Game.Play("startgame", "spawn 1000",
            "hit 2 11", "hit 2 12 head", "hit 2 13 crit",
            "hit 2 14 item=shotgunPump", "hit 2 15 item=shotgunPump crit", "hit 2 16 item=shotgunPump head",
            "hit 2 17 item=gunBowT3CompoundBow head", "screen");
        // A crit alone stays white. Only the shotgun crit (15) and the headshots (12, 16, 17) turn
        // yellow.
        Assert.Contains(White, Number(output, "11"));
        Assert.Contains(Yellow, Number(output, "12"));
        Assert.Contains(White, Number(output, "13"));
        Assert.Contains(White, Number(output, "14"));
        Assert.Contains(Yellow, Number(output, "15"));
        // A shotgun headshot keeps the shotgun animation while taking the headshot colour.
        Assert.EndsWith("ShotgunDamageNumber", Number(output, "16"));
        Assert.Contains(Yellow, Number(output, "16"));
        Assert.Contains(Yellow, Number(output, "17"));
    }

    [Fact]
    public void AHitThatFitsSeveralKindsTakesTheFirst()
    {
        string output = Game.Play("startgame", "spawn 1000",
            "hit 2 11 item=gunBowT1WoodenBow type=Bleeding",          // bleeding before everything
            "hit 2 12 item=shotgunPump type=Explosion",               // explosive before shotgun
            "hit 2 13 type=Heat",                                     // external heat is explosive, before fire
            "hit 2 14 item=gunBowT1IronCrossbow type=Heat source=Internal", // fire before bow
            "hit 2 15 item=gunBowT1WoodenBow creator=99",             // bow before turret
            "hit 2 16 creator=99", "hit 2 17 item=bladeTrap", "hit 2 18 type=Electrical",
            "screen");
        Assert.EndsWith("DrippingDamageNumber", Number(output, "11"));
        Assert.EndsWith("ExplosiveDamageNumber", Number(output, "12"));
        Assert.EndsWith("ExplosiveDamageNumber", Number(output, "13"));
        Assert.Contains("colour (1.00, 0.50, 0.00)", Number(output, "14"));
        Assert.EndsWith("WispyDamageNumber", Number(output, "14"));
        Assert.EndsWith("ZoomingDamageNumber", Number(output, "15"));
        // A turret creator, a blade trap and Electrical damage all float as blue
        // ZappingDamageNumber.
        foreach (var turretOrTrap in new[] { "16", "17", "18" })
            Assert.Matches(@"colour \(0.00, 0.00, 1.00\) .* ZappingDamageNumber$", Number(output, turretOrTrap));
    }

    [Fact]
    public void ABowNumberHoldsNearerTheCameraThenSlidesBackToTheHit()
    {
        // 0.05 s after a bow hit, the number sits 3.80 m from the camera.
        string output = Game.Play("startgame", "spawn 1000", "hit 2 15 item=gunBowT1WoodenBow", "wait 0.05", "screen");
        Assert.Contains(" 3.80 m away ZoomingDamageNumber", Number(output, "15"));
        output = Game.Play("startgame", "spawn 1000", "hit 2 15 item=gunBowT1WoodenBow", "wait 0.55", "screen");
        // By 0.55 s it has moved back to between 4.00 and 4.99 m.
        Assert.Matches(@" 4\.\d\d m away ZoomingDamageNumber", Number(output, "15"));
    }

    [Fact]
    public void SizeGrowsWithDamageAndWithDistancePastFifteenMetres()
    {
        // Targets 2, 3 and 4 stand at 5, 15 and 40 m.
        string output = Game.Play("startgame", "spawn 1000 5", "spawn 1000 15", "spawn 1000 40",
            "hit 2 10", "hit 2 400", "hit 2 401 item=gunBowT1WoodenBow", "hit 3 11", "hit 4 12", "screen");
        // The size is parsed with the invariant culture because the output writes decimals with a
        // dot.
        float Size(string text) => float.Parse(Number(output, text).Split(" size ")[1].Split(' ')[0], CultureInfo.InvariantCulture);
        Assert.True(Size("400") > 3 * Size("10"));
        // 10 at 5 m and 11 at 15 m are the same size within 0.001, so distance adds nothing up to
        // 15 m.
        Assert.Equal(Size("10"), Size("11"), 0.001f);
        Assert.True(Size("12") > 3 * Size("11"));
        // A bow hit of almost the same damage draws more than twice as large.
        Assert.True(Size("401") > 2 * Size("400"));
    }
}
