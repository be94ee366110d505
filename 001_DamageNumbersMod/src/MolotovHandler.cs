using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles damage aggregation for Molotov Cocktails, identifying new "runs" of ticks.
/// </summary>
public class MolotovHandler : IDamageEventHandler
{
    public Dictionary<int, int> CurrentBucket { get; } = new Dictionary<int, int>();
    public int CurrentKillDamage { get; private set; } = -1;
    public int CurrentOverkill { get; private set; } = 0;

    public Dictionary<int, int> PreviousBucket { get; } = new Dictionary<int, int>();
    public int PreviousKillDamage { get; private set; } = -1;
    public int PreviousOverkill { get; private set; } = 0;

    private float _runStartTime;
    private float _lastTickTime;

    public float TimeSinceLastTick { get; private set; }

    public MolotovHandler()
    {
        // These start values make the handler look idle: time since the last tick is above the 30
        // s expiry and the run start is older than 20 s.
        _lastTickTime = -31f;
        _runStartTime = -21f;
        TimeSinceLastTick = 31f;
    }

    public void HandleTick(int dD, bool kill, int overkill, int _vicId)
    {
        float now = Time.time;
        // A new "run" begins if the bucket is empty, or if the run is old and ticks have paused.
        bool isNewRun = CurrentBucket.Count == 0 ||
                        (now - _runStartTime > DamageNumbersConfig.MolotovRunWindow && now - _lastTickTime > DamageNumbersConfig.MolotovRunGap);

        if (isNewRun)
        {
            if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] MoloTick: NEW run.");
            // The finished run is copied into Previous so the HUD can still show the last complete
            // run next to the current one.
            PreviousBucket.Clear(); foreach (var kvp in CurrentBucket) PreviousBucket[kvp.Key] = kvp.Value;
            PreviousKillDamage = CurrentKillDamage; PreviousOverkill = CurrentOverkill;
            CurrentBucket.Clear(); CurrentKillDamage = -1; CurrentOverkill = 0;
            _runStartTime = now;
        }

        // The kill values are only replaced when a kill happens, so a run keeps its last kill.
        if (kill) { CurrentKillDamage = dD; CurrentOverkill = overkill; if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] MoloTick: KILL reg. Dmg:{dD}, OK:{overkill}"); }
        _lastTickTime = now;
        CurrentBucket[dD] = (CurrentBucket.TryGetValue(dD, out var c) ? c : 0) + 1;
        if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] MoloTick: Tick {dD} proc. _mC cnt:{CurrentBucket.Count}, _mL:{_lastTickTime}.");
    }

    public void Update()
    {
        TimeSinceLastTick = Time.time - _lastTickTime;

        // Expire data if Molotov hasn't dealt damage in 30s
        if (TimeSinceLastTick > DamageNumbersConfig.MolotovIndividualHideAfter)
        {
            // Expiry clears both runs; HasDataToDisplay then becomes false.
            if (CurrentBucket.Count > 0 || PreviousBucket.Count > 0)
            {
                if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG] Molotov data expired. Clearing buckets.");
                CurrentBucket.Clear(); CurrentKillDamage = -1; CurrentOverkill = 0;
                PreviousBucket.Clear(); PreviousKillDamage = -1; PreviousOverkill = 0;
            }
        }
    }

    public void Reset()
    {
        CurrentBucket.Clear(); CurrentKillDamage = -1; CurrentOverkill = 0;
        PreviousBucket.Clear(); PreviousKillDamage = -1; PreviousOverkill = 0;
        _lastTickTime = -31f; _runStartTime = -21f; TimeSinceLastTick = 31f;
    }

    public bool HasDataToDisplay()
    {
        return CurrentBucket.Count > 0 || PreviousBucket.Count > 0;
    }

    /// <summary>
    /// Called when a new combat "fight" is detected.
    /// </summary>
    public void OnNewFight()
    {
        // Do nothing. This handler's data survives across fights;
        // its expiration and reset logic is handled by Update and Reset.
    }
}
