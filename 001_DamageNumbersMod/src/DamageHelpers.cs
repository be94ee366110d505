/*
 * Classifies a game DamageSource into categories such as shotgun, rapid fire, bow, trap, molotov
 * and explosive. Each check reads the source's fields by name through GetField reflection, takes
 * the attacking item's name and looks it up in a case-insensitive name set. IsTrap and IsExplosive
 * also fall back to the damage type, damage source and creator fields. A null source, or one whose
 * item name cannot be resolved, yields false from the name checks rather than throwing. DumpSrc
 * formats the same fields into a one-line string for logging.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// Contains all weapon classification and reflection logic for DamageSource inspection.
/// </summary>
internal static class DamageHelpers
{
    /// <summary>
    /// All the name sets compare ordinally while ignoring case, so "ShotgunPump" and "shotgunPump"
    /// both match.
    /// </summary>
    static readonly HashSet<string> ShotgunWNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "shotgunPump", "shotgunSawedOff", "shotgunDoubleBarrel",
        "autoShotgun", "gunShotgunT2PumpShotgun"
    };

    static readonly HashSet<string> RapidFireWNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "gunSMG5", "gunAK47Tactical", "gunM60", "gunT3SMG", "gunMR10",
        "gunTacticalAssaultRifle", "gunDesertVultureAuto", "gunMGT3M60", "gunHandgunT3SMG5"
    };

    static readonly HashSet<string> ExplosiveWNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "thrownGrenade", "thrownGrenadeContact", "thrownPipeBomb", "thrownDynamite",
        "ammoRocketFrag", "ammoRocketHE", "ammoRocketEMP",
        "rocketLauncher", "ammoShotgunExplodingSlug", "explosiveBarrel", "gasCan",
        "mineHubcap", "mineCookingPot", "mineAirFilter", "mineCandyTin"
    };

    static readonly HashSet<string> TrapItemNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "ammoDartIron", "bladeTrap",
        "trapSpikesWoodDmg0", "trapSpikesIronDmg0", "electricFencePost"
    };

    static readonly HashSet<string> MolotovItemNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "thrownAmmoMolotovCocktail"
    };

    static readonly HashSet<string> BowAndCrossbowWeaponNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "gunBowT0PrimitiveBow", "gunBowT1WoodenBow", "gunBowT3CompoundBow",
        "gunBowT1IronCrossbow", "gunBowT3CompoundCrossbow"
    };

    public static bool IsMolotovImpact(DamageSource s)
    {
        if (s == null) return false;
        var itemVal = GetField(s, "AttackingItem") as ItemValue;
        string itemName = itemVal?.ItemClass?.GetItemName();
        return !string.IsNullOrEmpty(itemName) && MolotovItemNames.Contains(itemName);
    }

    public static bool IsShotgun(DamageSource s)
    {
        if (s == null) return false;
        var itemVal = GetField(s, "AttackingItem") as ItemValue;
        string itemName = itemVal?.ItemClass?.GetItemName();
        return !string.IsNullOrEmpty(itemName) && ShotgunWNames.Contains(itemName);
    }

    public static bool IsRapidFire(DamageSource s)
    {
        if (s == null) return false;
        var itemVal = GetField(s, "AttackingItem") as ItemValue;
        string itemName = itemVal?.ItemClass?.GetItemName();
        bool isSpray = !string.IsNullOrEmpty(itemName) && RapidFireWNames.Contains(itemName);
        bool isShotgun = !string.IsNullOrEmpty(itemName) && ShotgunWNames.Contains(itemName);
        // A name in both the rapid-fire and shotgun sets counts as a shotgun, never as rapid fire.
        return isSpray && !isShotgun;
    }

    public static bool IsTrap(DamageSource s)
    {
        if (s == null) return false;
        var itemVal = GetField(s, "AttackingItem") as ItemValue;
        string itemName = itemVal?.ItemClass?.GetItemName();

        // Proxy 1: Item name (Nails, Traps)
        if (!string.IsNullOrEmpty(itemName) && TrapItemNames.Contains(itemName))
            return true;

        // Reached only when the item name did not match, so an unlisted item can still count as a
        // trap by its damage type or creator id.
        string type = GetField(s, "damageType")?.ToString();

        // Proxy 2: Electrical damage type (Power on electric fence)
        if (type != null && type.Equals("Electrical", StringComparison.OrdinalIgnoreCase))
            return true;

        // Proxy 3: Environmental Hazard Identity (-2)
        int cid = (int)(GetField(s, "CreatorEntityId") ?? -1);
        if (cid == -2)
            return true;

        return false;
    }

    public static bool IsBowOrCrossbow(DamageSource s)
    {
        if (s == null) return false;
        var itemVal = GetField(s, "AttackingItem") as ItemValue;
        string itemName = itemVal?.ItemClass?.GetItemName();
        return !string.IsNullOrEmpty(itemName) && BowAndCrossbowWeaponNames.Contains(itemName);
    }

    public static bool IsExplosive(DamageSource s)
    {
        if (s == null) return false;
        var itemVal = GetField(s, "AttackingItem") as ItemValue;
        string itemName = itemVal?.ItemClass?.GetItemName();

        if (!string.IsNullOrEmpty(itemName) && ExplosiveWNames.Contains(itemName))
            return true;

        string type = GetField(s, "damageType")?.ToString();
        // The damage type alone is not enough: an Explosion or Heat hit counts only when
        // damageSource is Projectile, External or Block, so a Heat hit from another source with an
        // unlisted item returns false.
        if (type != null && (type.Equals("Explosion", StringComparison.OrdinalIgnoreCase) ||
                             type.Equals("Heat", StringComparison.OrdinalIgnoreCase)))
        {
            string srcKey = GetField(s, "damageSource")?.ToString();
            if (srcKey != null && (srcKey.Equals("Projectile", StringComparison.OrdinalIgnoreCase) ||
                                   srcKey.Equals("External", StringComparison.OrdinalIgnoreCase) ||
                                   srcKey.Equals("Block", StringComparison.OrdinalIgnoreCase)))
                return true;
        }
        return false;
    }

    public static object GetField(object o, string n)
    {
        if (o == null) return null;
        // Looks up fields only, not properties, on the runtime type; a private field declared in a
        // base class is not found.
        var f = o.GetType().GetField(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        // Null means either that no such field exists or that its value is null; callers cannot
        // tell the two apart.
        return f != null ? f.GetValue(o) : null;
    }

    public static string DumpSrc(DamageSource s)
    {
        if (s == null) return "DS=null";
        var iv = GetField(s, "AttackingItem") as ItemValue;
        string itemName = iv?.ItemClass?.GetItemName();
        // Falls back to the item's numeric type id when it has no class name, and to NoItem when
        // there is no item at all.
        if (itemName == null) itemName = iv != null ? $"Item (ID:{iv.type})" : "NoItem";
        return $"T={GetField(s, "damageType")},SK={GetField(s, "damageSource")},OwnID={GetField(s, "ownerEntityId")},CID={GetField(s, "CreatorEntityId")},SrcInstID={GetField(s, "entityId")},Item={itemName}";
    }
}
