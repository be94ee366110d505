/*
 * Accumulates one player projectile event: owner and defining item, first and last hit times, the
 * distinct victims and kills, a tally of hits per shown damage value, total damage and overkill.
 * The constructor sets both times to the creation time, and each AddHit moves LastHitTime forward.
 */
using System.Collections.Generic;

public class PlayerProjectileEventData
{
    public int OwnerId;
    public int DefiningItemId;
    public float FirstHitTime;
    public float LastHitTime;
    public HashSet<int> AffectedVictimIds;
    public HashSet<int> KilledVictimIds;
    public Dictionary<int, int> AggregatedDamageCounts;
    public int TotalDamageDealt;
    public int CalculatedTotalOverkill;
    public int VictimCount => AffectedVictimIds.Count;
    public int KillCount => KilledVictimIds.Count;

    public PlayerProjectileEventData(int oId, int dItemId, float cTime)
    {
        OwnerId = oId;
        DefiningItemId = dItemId;
        FirstHitTime = LastHitTime = cTime;
        AffectedVictimIds = new HashSet<int>();
        KilledVictimIds = new HashSet<int>();
        AggregatedDamageCounts = new Dictionary<int, int>();
        TotalDamageDealt = 0;
        CalculatedTotalOverkill = 0;
    }

    /// <summary>
    /// The sets count each victim once, while TotalDamageDealt adds every hit; overkill is added
    /// only on kills and clamped at zero, so strength 50 against 30 health adds 20.
    /// </summary>
    public void AddHit(int vId, int dDisp, bool kill, bool _isCrit, float hTime, int pDmg, int hBef)
    {
        AffectedVictimIds.Add(vId);
        if (kill)
        {
            KilledVictimIds.Add(vId);
            CalculatedTotalOverkill += System.Math.Max(0, pDmg - hBef);
        }

        // Tally keyed by damage value: hits of 25, 25 and 28 give {25: 2, 28: 1}.
        AggregatedDamageCounts[dDisp] = AggregatedDamageCounts.TryGetValue(dDisp, out int c) ? c + 1 : 1;
        TotalDamageDealt += dDisp;
        LastHitTime = hTime;
    }
}
