using System;
using System.Collections.Generic;
using UnityEngine;
using static DamageNumbersConfig;

/// <summary>
/// Aggregates projectile/explosive damage across multiple hits, typically from a single player action (e.g., one rocket or one grenade).
/// Molotov impacts are passed on to the Molotov handler.
/// </summary>
public class ProjectileExplosionHandler : IDamageEventHandler
{
    private readonly DirectFireHandler _directFireHandler;
    private readonly MolotovHandler _molotovHandler;

    public PlayerProjectileEventData ActiveEvent { get; private set; }

    // Ongoing events, one per owner and defining item
    private readonly List<PlayerProjectileEventData> _activeEvents = [];

    public ProjectileExplosionHandler(DirectFireHandler directFireHandler, MolotovHandler molotovHandler)
    {
        _directFireHandler = directFireHandler;
        _molotovHandler = molotovHandler;
    }

    /// <summary>
    /// Handles a hit from a projectile explosion. Aggregates damage into the matching ongoing event.
    /// </summary>
    public void HandleHit(int ownerId, int attackingItemId, int vicId, int dD, bool kill, bool crit, int pDmg, int hBef)
    {
        ItemClass itemClass = ItemClass.list[attackingItemId];
        string itemName = itemClass?.Name;
        DamageSource probeSource = new DamageSource(EnumDamageSource.External, EnumDamageTypes.None);
        probeSource.AttackingItem = itemClass != null ? new ItemValue(attackingItemId, false) : null;

        // Molotov impacts go to the Molotov handler as burn ticks instead of opening a projectile
        // event; overkill is damage beyond the victim's health before, never below zero.
        if (!string.IsNullOrEmpty(itemName) && DamageHelpers.IsMolotovImpact(probeSource))
        {
            // For example 30 damage on 20 health gives an overkill of 10.
            _molotovHandler.HandleTick(dD, kill, Mathf.Max(0, pDmg - hBef), vicId);
            return;
        }

        float now = Time.time;
        // Cleared first so a hit outside every 0.25-second window starts a new event.
        ActiveEvent = null;
        foreach (PlayerProjectileEventData evt in _activeEvents)
        {
            // Hits join an event only for the same owner and item and within 0.25 seconds of its
            // last hit, so one rocket or grenade burst forms a single event.
            if (evt.OwnerId == ownerId && evt.DefiningItemId == attackingItemId && now - evt.LastHitTime < ProjectileEventMergeWindow)
            {
                ActiveEvent = evt;
                break;
            }
        }

        if (ActiveEvent == null)
        {
            // Start of a new event for this owner and item
            ActiveEvent = new PlayerProjectileEventData(ownerId, attackingItemId, now);
            _activeEvents.Add(ActiveEvent);
            if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] Reg(PProjExplo):NEW Evt. OID:{ownerId}, DefID:{attackingItemId}");
        }
        ActiveEvent.AddHit(vicId, dD, kill, crit, now, pDmg, hBef);
    }

    /// <summary>
    /// Called by DamageController when a new fight starts.
    /// </summary>
    public void OnNewFight()
    {
    }

    /// <summary>
    /// Finalizes stale events and pushes them to the direct fire display history.
    /// </summary>
    public void Update()
    {
        // Iterates backwards so RemoveAt does not skip the next element.
        for (int i = _activeEvents.Count - 1; i >= 0; i--)
        {
            PlayerProjectileEventData evt = _activeEvents[i];
            if (Time.time - evt.LastHitTime > ProjectileEventMergeWindow)
            {
                _activeEvents.RemoveAt(i);
                if (ReferenceEquals(ActiveEvent, evt))
                {
                    ActiveEvent = null;
                }
                // An event without victims is dropped and never reaches the history.
                if (evt.AffectedVictimIds.Count > 0)
                {
                    // Projectile events carry no crit set, so their breakdown shows no crit
                    // colour.
                    _directFireHandler.PushToHistory(evt.AggregatedDamageCounts, evt.KillCount > 0 ? 1 : -1, null, evt.CalculatedTotalOverkill, evt.VictimCount);
                    if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] FlushStaleProjectileEvents: Finalized. ItemID:{evt.DefiningItemId}, Victims:{evt.VictimCount}.");
                }
            }
        }
    }

    /// <summary>
    /// Clears all data, typically used when the mod is disabled.
    /// </summary>
    public void Reset()
    {
        _activeEvents.Clear();
        ActiveEvent = null;
    }

    /// <summary>
    /// Checks if this handler has data to display on the HUD.
    /// </summary>
    public bool HasDataToDisplay()
    {
        return _activeEvents.Count > 0;
    }
}

/// <summary>
/// Aggregates damage from player-initiated direct fire events (weapons, melee) into a single display group.
/// </summary>
public class DirectFireHandler : IDamageEventHandler
{
    public PlayerDirectFireEvent ActiveEvent { get; private set; }

    /// <summary>
    /// Finished events, newest first (at most two are kept).
    /// </summary>
    public List<(Dictionary<int, int> bucket, int killVal, HashSet<int> crits, int overkill, int victimCount)> DisplayHistory { get; } = new(2);

    private float _lastHistoryPushTime = float.NegativeInfinity;

    /// <summary>
    /// Handles a hit from direct player fire. Aggregates damage.
    /// </summary>
    public void HandleHit(int attackingItemId, int vicId, int dD, bool kill, bool crit, int pDmg, int hBef)
    {
        float now = Time.time;
        float mergeWindow = DamageNumbersConfig.UniversalMergeWindow;

        // Hits merge only while the weapon is unchanged and the gap stays below the merge window;
        // otherwise the old event is finalised first.
        if (ActiveEvent != null && ActiveEvent.DefiningItemId == attackingItemId && now - ActiveEvent.LastHitTime < mergeWindow)
        {
            ActiveEvent.AddHit(vicId, dD, kill, crit, pDmg, hBef, now);
            if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] Reg:P_DIR_FIRE - ADDED. Hits:{ActiveEvent.TotalHitsInEvent},Victims:{ActiveEvent.VictimCount}, Wpn:{attackingItemId}");
        }
        else
        {
            // The event is replaced right after, so it need not be cleared here.
            FinalizeEvent(false);
            ActiveEvent = new PlayerDirectFireEvent(attackingItemId, now);
            ActiveEvent.AddHit(vicId, dD, kill, crit, pDmg, hBef, now);
            if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] Reg:P_DIR_FIRE - NEW event. Win:{mergeWindow}s, Wpn:{attackingItemId}");
        }
    }

    /// <summary>
    /// Pushes the active event to the display history, optionally clearing it afterwards.
    /// </summary>
    public void FinalizeEvent(bool clearActiveEvent)
    {
        // An event with no hits is never pushed to the history.
        if (ActiveEvent == null || ActiveEvent.TotalHitsInEvent == 0)
        {
            if (clearActiveEvent) ActiveEvent = null;
            return;
        }

        PushToHistory(ActiveEvent.AggregatedDamageCounts, ActiveEvent.TotalKillsInEvent > 0 ? 1 : -1, ActiveEvent.CriticalHitValuesInEvent, ActiveEvent.CalculatedTotalOverkillInEvent, ActiveEvent.VictimCount);
        if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] FinalizePlayerDirectFireEvent: Wpn:{ActiveEvent.DefiningItemId},Victims:{ActiveEvent.VictimCount},Kills:{ActiveEvent.TotalKillsInEvent}");
        if (clearActiveEvent) ActiveEvent = null;
    }

    /// <summary>
    /// Pushes the data of a completed event to the display history list.
    /// Used by FinalizeEvent and by the projectile explosion handler.
    /// </summary>
    public void PushToHistory(Dictionary<int, int> hits, int killValIndicator, HashSet<int> crits, int overkill, int victimCount)
    {
        if (hits == null || hits.Count == 0) return;

        _lastHistoryPushTime = Time.time; // Update time when pushing new data
        // Insert at the beginning
        DisplayHistory.Insert(0, (new Dictionary<int, int>(hits), killValIndicator, new HashSet<int>(crits ?? new HashSet<int>()), overkill, victimCount));
        // Keeps only the two newest entries, the most Hit1 and Hit2 can show.
        if (DisplayHistory.Count > 2) DisplayHistory.RemoveAt(2);
    }

    /// <summary>
    /// Checks if the current Direct Fire event is stale and needs finalizing.
    /// Also checks if the display history has gone stale.
    /// </summary>
    public void Update()
    {
        if (ActiveEvent != null && Time.time - ActiveEvent.LastHitTime > DamageNumbersConfig.UniversalMergeWindow)
        {
            // Event has gone stale, process it
            if (DamageController.VerboseLogging) Debug.Log("[DN_LOG] P_DIR_FIRE Evt STALE. Finalizing.");
            FinalizeEvent(true); // Finalize and clear current event
        }

        // Also check if the display history has gone stale
        if (DisplayHistory.Count > 0 && Time.time - _lastHistoryPushTime >= 30f) // Stale after 30 seconds without new history push
        {
            if (DamageController.VerboseLogging) Debug.Log("[DN_LOG] P_DIR_FIRE History STALE. Clearing.");
            DisplayHistory.Clear();
        }
    }

    /// <summary>
    /// Checks if this handler has data to display on the HUD (either current or historical).
    /// </summary>
    public bool HasDataToDisplay()
    {
        // Check if the current event has hits or if there is history to display
        bool hasActiveHits = ActiveEvent?.TotalHitsInEvent > 0;
        // Also checks the age so the result is right even before Update has cleared stale history.
        bool hasRecentHistory = DisplayHistory.Count > 0 && Time.time - _lastHistoryPushTime < 30f;
        return hasActiveHits || hasRecentHistory;
    }

    /// <summary>
    /// Clears all data, typically used when the mod is disabled.
    /// </summary>
    public void Reset()
    {
        ActiveEvent = null;
        DisplayHistory.Clear(); // Clear history on reset
        // Negative infinity makes any history age check fail until the next push.
        _lastHistoryPushTime = float.NegativeInfinity;
    }

    /// <summary>
    /// Called by DamageController when a new fight starts.
    /// The history is left for display until it times out.
    /// </summary>
    public void OnNewFight()
    {
    }
}


/// <summary>
/// Calculates DPS over a 30-second time window.
/// </summary>
public class DpsCalculator
{
    public float LastDpsHitTime { get; private set; }
    private readonly Queue<(float timestamp, int damage)> _damageQueue = new();

    public DpsCalculator()
    {
        // Starts 31 seconds in the past so HasDpsToShow is false until the first hit.
        LastDpsHitTime = -31f; // Data considered stale until first hit
    }

    /// <summary>
    /// Adds a damage entry to the DPS queue and updates the last hit time.
    /// </summary>
    public void AddDamage(int damage)
    {
        _damageQueue.Enqueue((Time.time, damage));
        LastDpsHitTime = Time.time;
    }

    /// <summary>
    /// Clears the damage queue, typically used when a new fight starts.
    /// Note: LastDpsHitTime is NOT reset here to allow historical display to persist briefly.
    /// </summary>
    public void StartNewFight()
    {
        _damageQueue.Clear();
    }

    /// <summary>
    /// Removes damage entries from the queue that are outside the DPS calculation window.
    /// </summary>
    public void PurgeOldEntries()
    {
        // Entries leave the queue only after they are older than 30 seconds; this needs calling
        // each frame or the window grows.
        while (_damageQueue.Count > 0 && Time.time - _damageQueue.Peek().timestamp > DpsMaxHistoryWindow)
            _damageQueue.Dequeue();
    }

    /// <summary>
    /// True while the DPS queue holds data.
    /// </summary>
    public bool IsActive => _damageQueue.Count > 0;

    /// <summary>
    /// Checks if the last hit was within the time window.
    /// This determines if DPS should be displayed.
    /// </summary>
    public bool HasDpsToShow() => (Time.time - LastDpsHitTime < HideDpsAfter);

    /// <summary>
    /// Gets the current Damage Per Second (DPS) and the duration used for the calculation.
    /// </summary>
    public (float dps, float duration) GetDps()
    {
        if (_damageQueue.Count == 0) return (0f, 0f);

        // Calculate duration: time span of damage events in the queue
        // Duration should be at least 1 second to avoid extremely high DPS for a single hit.
        float duration = _damageQueue.Count > 1 ? (LastDpsHitTime - _damageQueue.Peek().timestamp) : 0f;
        duration = Mathf.Max(0f, duration); // Ensure duration is not negative
        // Spans under one second are stretched to one, e.g. 120 damage within 0.4 s reads 120 DPS,
        // not 300.
        float divisorDuration = Mathf.Max(DpsMinCalcWindow, duration); // Use at least 1 second for division

        float sumDamage = 0f;
        foreach (var entry in _damageQueue)
            sumDamage += entry.damage;

        // The divisor is always at least 1 here, so the fallback branch is never taken.
        float dps = divisorDuration > 0 ? sumDamage / divisorDuration : sumDamage;

        return (dps, divisorDuration); // The divisor duration is shown as "(Xs)"
    }

    /// <summary>
    /// Clears all data in the DPS queue.
    /// </summary>
    public void Clear()
    {
        _damageQueue.Clear();
    }
}

/// <summary>
/// Manages the set of recently killed entity IDs
/// to identify "hits on corpses" and periodically cleans up old records.
/// </summary>
public class CorpseTracker
{
    private readonly Dictionary<int, float> _deadEntityIds = new();

    /// <summary>
    /// Checks if a given entity ID has been recorded as a dead corpse and is still within the recent window.
    /// </summary>
    public bool WasHitOnCorpse(int entityId)
    {
        // An entry older than 120 seconds counts as no corpse even if Purge has not removed it
        // yet.
        return _deadEntityIds.TryGetValue(entityId, out float deathTime) &&
               (Time.time - deathTime < PurgeDeadEntityIdAfter); // 120-second window for corpse recognition
    }

    /// <summary>
    /// Records an entity ID as a recently killed corpse.
    /// </summary>
    public void Record(int entityId)
    {
        // Recording the same entity again moves its death time forward.
        _deadEntityIds[entityId] = Time.time;
    }

    /// <summary>
    /// Checks if a given entity ID is currently recorded (regardless of how long ago).
    /// Used for special logging/filtering of corpse damage.
    /// </summary>
    public bool IsRecorded(int entityId)
    {
        // Unlike WasHitOnCorpse, this ignores the 120-second window.
        return _deadEntityIds.ContainsKey(entityId);
    }

    /// <summary>
    /// Removes entries from the dictionary that are outside the retention window (2 minutes).
    /// </summary>
    public void Purge()
    {
        // Keys are collected first because a dictionary cannot be modified while it is being
        // enumerated.
        List<int> keysToRemove = [];
        foreach (var entry in _deadEntityIds)
        {
            if (Time.time - entry.Value > PurgeDeadEntityIdAfter) // 120-second retention window
            {
                keysToRemove.Add(entry.Key);
            }
        }
        if (keysToRemove.Count > 0 && DamageController.VerboseLogging)
        {
            Debug.Log($"[DN_LOG] Purging {keysToRemove.Count} old corpseIDs.");
        }
        foreach (int key in keysToRemove)
        {
            _deadEntityIds.Remove(key);
        }
    }

    /// <summary>
    /// Clears all tracked corpse entries.
    /// </summary>
    public void Clear()
    {
        _deadEntityIds.Clear();
    }
}


/// <summary>
/// Provides pure functions for classifying incoming damage.
/// </summary>
public static class DamageClassifier
{
    /// <summary>
    /// Determines the category of a damage event based on its source, type, and relationship to the player.
    /// </summary>
    public static DamageCategory Classify(
        DamageSource src,
        int damageDealt,
        int ownerId,
        int creatorId,
        int playerId)
    {
        // A negative player id means no player, so nothing counts as player-owned then.
        bool isPlayerOwned = ownerId == playerId && playerId >= 0;
        // An owner id of -1 counts as unowned.
        bool isPlayerOrUnowned = isPlayerOwned || ownerId == -1;

        // Extract key attributes from the DamageSource using helper
        string damageType = DamageHelpers.GetField(src, "damageType")?.ToString() ?? "";
        string damageSource = DamageHelpers.GetField(src, "damageSource")?.ToString() ?? "";

        // --- PLAYER-TO-ENEMY DAMAGE CLASSIFICATIONS ---
        // Order matters: More specific categories should come first.
        // Robotics need to be checked before Direct Fire, and Molotov before all others.

        // 1. Molotov (burn ticks from a Molotov or similar)
        // Check for player or no ownership and a low internal heat damage profile.
        bool isExplosive = DamageHelpers.IsExplosive(src);
        // A burn tick of at most 10 heat damage from an internal source counts as a Molotov tick
        // even with no owner.
        bool isMolotovProfile = damageDealt <= 10 && damageType.Equals("Heat", System.StringComparison.OrdinalIgnoreCase) && damageSource.Equals("Internal", System.StringComparison.OrdinalIgnoreCase);
        if (isMolotovProfile && isPlayerOrUnowned)
        {
            return DamageCategory.PlayerMolotov;
        }

        // 2. Projectile Explosion (rocket, grenade with explosive damage)
        if (isPlayerOwned && isExplosive)
        {
            return DamageCategory.PlayerProjectileExplosion;
        }

        // 3. Player Robotic - Direct shots from a turret/trap owned by the player or by no one
        if (isPlayerOrUnowned && DamageHelpers.IsTrap(src))
        {
            return DamageCategory.PlayerRobotic;
        }

        // 4. Player Robotic - Indirect hits, e.g., shrapnel from a turret's explosive round
        // Player-owned damage with a non-player creator.
        if (isPlayerOwned && creatorId != -1 && creatorId != playerId)
        {
            return DamageCategory.PlayerRobotic;
        }

        // 5. Player Direct - Any other hit from a player-owned, non-robotic, non-explosive source
        // This catches melee, bows, and most traditional weapons.
        if (isPlayerOwned && creatorId == -1 && !isExplosive)
        {
            return DamageCategory.PlayerDirect;
        }

        // --- ZOMBIE-TO-PLAYER DAMAGE CLASSIFICATIONS ---

        // 6. Bleeding
        if (damageType.Equals("BloodLoss", System.StringComparison.OrdinalIgnoreCase))
        {
            return DamageCategory.Bleed;
        }

        // --- ENVIRONMENTAL / UNOWNED DAMAGE CLASSIFICATIONS ---

        // 7. Environment (general world/fall damage)
        if (ownerId == -1 && creatorId == -1 && !DamageHelpers.IsTrap(src)) // Not an unowned trap
        {
            // This is environmental damage that is not tied to a specific trap or player.
            return DamageCategory.Environment;
        }

        // --- IGNORED / OTHER ---

        // 8. Ignored (other players or their traps doing damage, not related to the current player)
        if (ownerId != playerId && playerId >= 0) // Not player's owner, but some other player exists
        {
            return DamageCategory.Ignored;
        }

        // 9. Other (default fallback for anything unclassified)
        return DamageCategory.Other;
    }
}


/// <summary>
/// Responsible for generating the final HUD text string from presented data.
/// </summary>
public class HudPresenter
{
    private T GetFirstValue<K, T>(Dictionary<K, T> dict)
    {
        foreach (T value in dict.Values)
            return value;
        return default;
    }

    /// <summary>Generates the complete HUD display text string.</summary>
    public string GenerateHudText(
        DpsCalculator dpsCalculator,
        float lastHudEventTime,
        bool isInCombat,
        MolotovHandler molotovHandler,
        RoboticTurretHandler roboticTurretHandler,
        ProjectileExplosionHandler projectileExplosionHandler,
        DirectFireHandler directFireHandler)
    {
        List<string> lines = [];
        string dpsLine = ComposeDps(dpsCalculator); if (!string.IsNullOrEmpty(dpsLine)) lines.Add(dpsLine);

        // Mltv2 (Previous Molotov)
        if (molotovHandler.PreviousBucket.Count > 0)
        {
            string molt2Line = ComposeMol("Mltv²", "Molo2", molotovHandler.PreviousBucket, molotovHandler.PreviousKillDamage, molotovHandler.PreviousOverkill);
            if (!string.IsNullOrEmpty(molt2Line)) lines.Add(molt2Line);
        }
        // Mltv1 (Current Molotov)
        if (molotovHandler.CurrentBucket.Count > 0)
        {
            string mlt1Line = ComposeMol("Mltv¹", "Molo1", molotovHandler.CurrentBucket, molotovHandler.CurrentKillDamage, molotovHandler.CurrentOverkill);
            if (!string.IsNullOrEmpty(mlt1Line)) lines.Add(mlt1Line);
        }

        // Robo (Robotic Turret)
        var roboDisplayData = roboticTurretHandler.Bucket; // Get the current bucket for HUD
        // HasDataToDisplay is checked before use; the bucket is read first but only shown when the
        // handler has data.
        if (roboticTurretHandler.HasDataToDisplay()) // Check if there's data to display
        {
            string roboLine = ComposeHit("Robo", "Robo", roboDisplayData.Hits, roboDisplayData.KillDamageValue, roboDisplayData.CriticalHits, roboDisplayData.TotalAppliedOverkill, 1);
            if (!string.IsNullOrEmpty(roboLine)) lines.Add(roboLine);
        }

        // Hit1 shows the newest event, Hit2 the one before it
        string hit1Line = "";
        string hit2Line = "";
        var projEvent = projectileExplosionHandler.ActiveEvent;
        var directEvent = directFireHandler.ActiveEvent;

        // An ongoing projectile event takes the Hit1 slot; the direct fire event, or else the
        // newest history entry, moves to Hit2.
        if (projEvent != null)
        {
            hit1Line = ComposeHit("1", "Hit1", projEvent.AggregatedDamageCounts, projEvent.KillCount > 0 ? 1 : -1, null, projEvent.CalculatedTotalOverkill, projEvent.VictimCount);
            if (directEvent != null)
            {
                hit2Line = ComposeHit("2", "Hit2", directEvent.AggregatedDamageCounts, directEvent.TotalKillsInEvent > 0 ? 1 : -1, directEvent.CriticalHitValuesInEvent, directEvent.CalculatedTotalOverkillInEvent, directEvent.VictimCount);
            }
            else if (directFireHandler.DisplayHistory.Count > 0)
            {
                var hist = directFireHandler.DisplayHistory[0];
                hit2Line = ComposeHit("2", "Hit2", hist.bucket, hist.killVal, hist.crits, hist.overkill, hist.victimCount);
            }
        }
        else if (directEvent != null)
        {
            hit1Line = ComposeHit("1", "Hit1", directEvent.AggregatedDamageCounts, directEvent.TotalKillsInEvent > 0 ? 1 : -1, directEvent.CriticalHitValuesInEvent, directEvent.CalculatedTotalOverkillInEvent, directEvent.VictimCount);
            if (directFireHandler.DisplayHistory.Count > 0)
            {
                var hist = directFireHandler.DisplayHistory[0];
                hit2Line = ComposeHit("2", "Hit2", hist.bucket, hist.killVal, hist.crits, hist.overkill, hist.victimCount);
            }
        }
        else
        {
            // No ongoing event: show the two latest history items
            if (directFireHandler.DisplayHistory.Count > 0)
            {
                var histLatest = directFireHandler.DisplayHistory[0];
                hit1Line = ComposeHit("1", "Hit1", histLatest.bucket, histLatest.killVal, histLatest.crits, histLatest.overkill, histLatest.victimCount);
            }
            if (directFireHandler.DisplayHistory.Count > 1)
            {
                var histOlder = directFireHandler.DisplayHistory[1];
                hit2Line = ComposeHit("2", "Hit2", histOlder.bucket, histOlder.killVal, histOlder.crits, histOlder.overkill, histOlder.victimCount);
            }
        }

        // Hit2 is added before Hit1 so the newest event ends up on the bottom line.
        if (!string.IsNullOrEmpty(hit2Line)) lines.Add(hit2Line);
        if (!string.IsNullOrEmpty(hit1Line)) lines.Add(hit1Line);

        // Lines never end in "\n", so the trim only guards against a trailing empty part.
        return string.Join("\n", lines).TrimEnd('\n');
    }

    private string ComposeDps(DpsCalculator dpsCalculator)
    {
        if (!dpsCalculator.HasDpsToShow()) return string.Empty;
        var (dps, duration) = dpsCalculator.GetDps();
        // Both zero means an empty queue; the line is hidden even while HasDpsToShow is still
        // true.
        if (dps <= 0 && duration <= 0) return string.Empty;

        List<string> parts = [];
        if (DisplaySettings.ShowDpsLabel) parts.Add($"DPS:");
        if (DisplaySettings.ShowDpsValue) parts.Add($"<color={ColorBig}><size={FSizeBig}>{dps:0}</size></color>");
        // The "/" separator is added only when at least label and value already precede the time
        // span.
        if (DisplaySettings.ShowDpsTimeSpan && parts.Count > 1) parts.Add($"/");
        if (DisplaySettings.ShowDpsTimeSpan) parts.Add($"{duration:0.0}s");
        return parts.Count > 0 ? string.Join(" ", parts) : string.Empty;
    }

    private string ComposeMol(string lbl, string prefix, Dictionary<int, int> bkt, int killDmg, int overkill)
    {
        if (bkt == null || bkt.Count == 0) return string.Empty;
        // Any prefix other than "Molo1" reads the second Molotov line's settings.
        bool sLbl = (prefix == "Molo1") ? DisplaySettings.ShowMolo1Label : DisplaySettings.ShowMolo2Label;
        bool sTotal = (prefix == "Molo1") ? DisplaySettings.ShowMolo1Total : DisplaySettings.ShowMolo2Total;
        bool sBreak = (prefix == "Molo1") ? DisplaySettings.ShowMolo1Breakdown : DisplaySettings.ShowMolo2Breakdown;
        bool sKill = (prefix == "Molo1") ? DisplaySettings.ShowMolo1Kill : DisplaySettings.ShowMolo2Kill;
        if (!sLbl && !sTotal && !sBreak && !sKill) return string.Empty;

        List<string> parts = [];
        if (sLbl) parts.Add($"{lbl}:");
        long totalSum = 0;
        // The total is each damage value times its hit count, summed in long so large buckets
        // cannot overflow int (e.g. {10:3, 25:2} gives 80).
        foreach (var kvp in bkt) totalSum += (long)kvp.Key * kvp.Value;
        if (sTotal) parts.Add($"<color={ColorBig}><size={FSizeBig}>{totalSum}</size></color>");

        // Same rule as in ComposeHit: a single hit (one value, count 1) gets no breakdown since it
        // would repeat the total.
        bool multiDmg = bkt.Count > 1 || (bkt.Count == 1 && GetFirstValue(bkt) > 1);
        string breakS = "";
        if (sBreak && multiDmg)
        {
            var groups = CreateDamageGroups(bkt);
            List<string> bDet = [];
            foreach (var dg in groups) bDet.Add(FormatHitPart(dg.RepDmg, dg.Cnt, null, dg.IsApprox));
            breakS = string.Join(" + ", bDet);
            if (!string.IsNullOrEmpty(breakS)) parts.Add((parts.Count > 0 ? " = " : "") + breakS);
        }

        if (sKill && killDmg != -1)
        {
            string kS = (overkill > 0)
                ? $" <color={ColorSmall}><size={FSizeMedium}>^</size></color><color={ColorBig}><size={FSizeMedium}>☠</size></color> <color={ColorOverkill}><size={FSizeOverkill}>{overkill}</size></color>"
                : $" <color={ColorBig}><size={FSizeMedium}>☠</size></color>";
            parts.Add(kS);
        }
        return string.Join(" ", parts);
    }

    private string ComposeHit(string lbl, string prefix, Dictionary<int, int> bkt, int killDmgIndic, HashSet<int> crts, int overkill, int victimCount = 1)
    {
        if (bkt == null || bkt.Count == 0) return string.Empty;
        bool sLbl = false, sTotal = false, sBreak = false, sKill = false, sVictims = false;
        switch (prefix)
        {
            case "Hit1": sLbl = DisplaySettings.ShowHit1Label; sTotal = DisplaySettings.ShowHit1Total; sBreak = DisplaySettings.ShowHit1Breakdown; sKill = DisplaySettings.ShowHit1Kill; sVictims = DisplaySettings.ShowHit1Victims; break;
            case "Hit2": sLbl = DisplaySettings.ShowHit2Label; sTotal = DisplaySettings.ShowHit2Total; sBreak = DisplaySettings.ShowHit2Breakdown; sKill = DisplaySettings.ShowHit2Kill; sVictims = DisplaySettings.ShowHit2Victims; break;
            case "Robo": sLbl = DisplaySettings.ShowRoboLabel; sTotal = DisplaySettings.ShowRoboTotal; sBreak = DisplaySettings.ShowRoboBreakdown; sKill = DisplaySettings.ShowRoboKill; break;
        }
        // With every part switched off for this prefix the line is empty and is left out of the
        // HUD.
        if (!sLbl && !sTotal && !sBreak && !sKill && !sVictims) return string.Empty;

        List<string> parts = [];
        if (sLbl) parts.Add($"{lbl}:");
        long totalSum = 0;
        // Summed in long so a bucket with many large values cannot overflow int.
        foreach (var kvp in bkt) totalSum += (long)kvp.Key * kvp.Value;

        string victimsStr = "";
        // A victim count of 1 or less shows nothing.
        if (sVictims && victimCount > 1) victimsStr = $"<color={ColorMedium}>(Vx{victimCount})</color>"; // Only show if > 1 victim

        if (sTotal) parts.Add($"<color={ColorBig}><size={FSizeBig}>{totalSum}</size></color>");
        if (sTotal && !string.IsNullOrEmpty(victimsStr)) parts.Add(victimsStr);


        // The breakdown is shown only when it adds to the total: more than one value, or one value
        // hit more than once (e.g. 25×3).
        bool multiDmg = bkt.Count > 1 || (bkt.Count > 0 && GetFirstValue(bkt) > 1);
        if (sBreak && multiDmg)
        {
            var groups = CreateDamageGroups(bkt);
            List<string> bDet = [];
            // Approximated groups get no crit set, because their averaged value need not match any
            // recorded critical value.
            foreach (var dg in groups) bDet.Add(FormatHitPart(dg.RepDmg, dg.Cnt, dg.IsApprox ? null : crts, dg.IsApprox));
            string breakS = string.Join(" + ", bDet);
            if (!string.IsNullOrEmpty(breakS)) parts.Add((parts.Count > 0 ? " = " : "") + breakS);
        }

        if (sKill && killDmgIndic != -1)
        {
            string killS = (overkill > 0)
                ? $"<color={ColorSmall}><size={FSizeMedium}>^</size></color><color={ColorBig}><size={FSizeMedium}>☠</size></color> <color={ColorOverkill}><size={FSizeOverkill}>{overkill}</size></color>"
                : $"<color={ColorBig}><size={FSizeMedium}>☠</size></color>";
            parts.Add(killS);
        }
        return string.Join(" ", parts);
    }

    private List<DamageGroup> CreateDamageGroups(Dictionary<int, int> bkt)
    {
        List<DamageGroup> dGroups = [];
        foreach (var kvp in bkt)
            dGroups.Add(new DamageGroup(kvp.Key, kvp.Value, false)); // 'false' for IsApproximation

        // The breakdown is capped at five groups; the closest pair of values is merged until five
        // remain.
        if (dGroups.Count > MaxStandardBreakdownEntriesToShow)
        {
            while (dGroups.Count > MaxStandardBreakdownEntriesToShow && dGroups.Count > 1)
            {
                double minDmgDiff = double.MaxValue; int id1 = -1, id2 = -1;
                for (int i = 0; i < dGroups.Count; i++)
                {
                    for (int j = i + 1; j < dGroups.Count; j++)
                    {
                        double diff = Math.Abs(dGroups[i].RepDmg - dGroups[j].RepDmg);
                        if (diff < minDmgDiff) { minDmgDiff = diff; id1 = i; id2 = j; }
                        else if (diff == minDmgDiff)
                        {
                            // On equal distance, prefers the pair with the lower damage value or
                            // the smaller combined count, so low values and rare hits are merged
                            // first.
                            if (Math.Min(dGroups[i].RepDmg, dGroups[j].RepDmg) < Math.Min(dGroups[id1].RepDmg, dGroups[id2].RepDmg) || (dGroups[i].Cnt + dGroups[j].Cnt < dGroups[id1].Cnt + dGroups[id2].Cnt))
                                { id1 = i; id2 = j; }
                        }
                    }
                }
                // Merge the two closest groups into one approximated group
                if (id1 != -1)
                {
                    var grp1 = dGroups[id1]; var grp2 = dGroups[id2];
                    // Keeps the exact original sum so later merges of an already merged group
                    // still average real hit values, not rounded representatives.
                    long nOrigSum = grp1.OrigSumOfDmgVals + grp2.OrigSumOfDmgVals;
                    int nCnt = grp1.Cnt + grp2.Cnt;
                    // The merged value is the rounded mean of all original hits, e.g. groups 10×2
                    // and 12×1 give 32 / 3 = 10.67, shown as ≈11×3.
                    int nRepDmg = nCnt > 0 ? (int)Math.Round((double)nOrigSum / nCnt) : 0;
                    var mergedGrp = new DamageGroup(nRepDmg, nCnt, true) { OrigSumOfDmgVals = nOrigSum };
                    // Removes the higher index first so the lower index still points at the same
                    // group; removing the lower one first would shift the other down by one.
                    dGroups.RemoveAt(Math.Max(id1, id2)); dGroups.RemoveAt(Math.Min(id1, id2));
                    dGroups.Add(mergedGrp);
                }
                else break;
            }
        }
        // Groups are shown in ascending damage order whatever order the merges left them in.
        dGroups.Sort((g1, g2) => g1.RepDmg.CompareTo(g2.RepDmg));
        return dGroups;
    }

    private string FormatHitPart(int d, int c, HashSet<int> crts, bool appr)
    {
        string aS = appr ? $"<color={ColorMedium}><size={FSizeMedium}>{ApproxSymbol}</size></color>" : "";
        bool isCrit = crts != null && crts.Contains(d);
        string dCol = isCrit ? ColorCritical : ColorMedium;
        int dSz = isCrit ? FSizeBig : FSizeMedium;
        return $"{aS}<color={dCol}><size={dSz}>{d}</size></color>×<color={ColorSmall}><size={FSizeSmall}>{c}</size></color>";
    }

    private class DamageGroup
    {
        public int RepDmg; public int Cnt; public bool IsApprox; public long OrigSumOfDmgVals;
        public DamageGroup(int d, int c, bool appr = false) { RepDmg = d; Cnt = c; IsApprox = appr; OrigSumOfDmgVals = (long)d * c; }
    }
}
