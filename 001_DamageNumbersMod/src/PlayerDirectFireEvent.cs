/*
 * Accumulates one player weapon event tied to a defining item id: hit counts per displayed damage
 * value, critical values, distinct victims, kills, overkill and total hits. Both timestamps start
 * at creation, and each AddHit sets LastHitTime to that hit's time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDirectFireEvent
{
    public int DefiningItemId;
    public float EventStartTime, LastHitTime;
    public Dictionary<int, int> AggregatedDamageCounts;
    public HashSet<int> CriticalHitValuesInEvent;
    public HashSet<int> AffectedVictimIds;
    public int VictimCount => AffectedVictimIds.Count;
    public int TotalKillsInEvent, CalculatedTotalOverkillInEvent, TotalHitsInEvent;

    public PlayerDirectFireEvent(int definingItemId, float currentTime)
    {
        DefiningItemId = definingItemId; EventStartTime = LastHitTime = currentTime;
        AggregatedDamageCounts = new Dictionary<int, int>(); CriticalHitValuesInEvent = new HashSet<int>();
        AffectedVictimIds = new HashSet<int>(); TotalKillsInEvent = 0; CalculatedTotalOverkillInEvent = 0; TotalHitsInEvent = 0;
    }

    public void AddHit(int victimId, int damageToDisplay, bool actualKill, bool isCritical, int potentialDamageOfThisHit, int healthBeforeThisSpecificHit, float hitTime)
    {
        AffectedVictimIds.Add(victimId);
        // Hits of 25, 25 and 40 give {25: 2, 40: 1}.
        AggregatedDamageCounts[damageToDisplay] = AggregatedDamageCounts.TryGetValue(damageToDisplay, out int c) ? c + 1 : 1;
        if (isCritical) CriticalHitValuesInEvent.Add(damageToDisplay);
        // Overkill counts only on kills and never goes negative: 60 potential against 45 health
        // adds 15, and 30 against 45 adds 0.
        if (actualKill) { TotalKillsInEvent++; CalculatedTotalOverkillInEvent += Math.Max(0, potentialDamageOfThisHit - healthBeforeThisSpecificHit); }
        LastHitTime = hitTime; TotalHitsInEvent++;
    }
}
