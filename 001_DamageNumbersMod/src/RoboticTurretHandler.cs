/*
 * Collects robotic turret hits into one bucket per fight. The first hit creates the bucket with
 * the victim, item and starting health, and later hits add to it until OnNewFight or Reset
 * discards it. HasDataToDisplay reports data only while the bucket has hits and the last hit is
 * recent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Handles damage aggregation and state for robotic turret hits.
/// </summary>
public class RoboticTurretHandler : IDamageEventHandler
{
    public RoboticDamageBucket Bucket { get; private set; }
    public float LastEventTime { get; private set; }

    public void HandleHit(int vicId, int attackingItemId, int hBef, int dD, int pDmg, bool crit, bool kill)
    {
        float now = Time.time;
        LastEventTime = now;

        // Victim, item and health-before values come only from the hit that creates the bucket;
        // later hits do not change them.
        if (Bucket == null)
        {
            Bucket = new RoboticDamageBucket(now, vicId, attackingItemId, hBef);
        }

        Bucket.LastHitTime = now;
        Bucket.Hits[dD] = Bucket.Hits.TryGetValue(dD, out int count) ? count + 1 : 1;
        Bucket.PotentialDamageSum += pDmg;
        if (crit) Bucket.CriticalHits.Add(dD);

        if (kill)
        {
            Bucket.KillDamageValue = dD;
            // Overkill compares all potential damage gathered in the bucket with the health
            // recorded at its start: 130 against 100 gives 30, and 80 against 100 gives 0.
            Bucket.TotalAppliedOverkill = System.Math.Max(0, Bucket.PotentialDamageSum - Bucket.HealthBeforeBucket);
        }
    }

    public void OnNewFight()
    {
        if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] New fight started, clearing automated defense data.");
        Bucket = null;
    }

    public void Update()
    {
    }

    public void Reset()
    {
        Bucket = null;
    }

    public bool HasDataToDisplay()
    {
        // Display stops once RoboticDamageLineHideAfter seconds pass without a hit, even though
        // the bucket itself stays until the next fight.
        return Bucket != null && Bucket.Hits.Count > 0 && (Time.time - LastEventTime <= DamageNumbersConfig.RoboticDamageLineHideAfter);
    }

    public class RoboticDamageBucket
    {
        public float CreationTime, LastHitTime;
        public Dictionary<int, int> Hits = new Dictionary<int, int>();
        public int KillDamageValue = -1, TotalAppliedOverkill = 0, HealthBeforeBucket = 0, PotentialDamageSum = 0;
        public HashSet<int> CriticalHits = new HashSet<int>();
        public int AttackingItemId, VictimId;

        public RoboticDamageBucket(float time, int vId, int aIId, int hB)
        {
            CreationTime = LastHitTime = time;
            VictimId = vId;
            AttackingItemId = aIId;
            HealthBeforeBucket = hB;
        }
    }
}
