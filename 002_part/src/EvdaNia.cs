/// <summary>
/// Mod entry point whose InitMod applies all Harmony patches in this assembly under one Harmony ID.
/// </summary>
public class EvdaNia : IModApi
{
    public void InitMod(Mod mod)
    {
        new HarmonyLib.Harmony("LOTFs.SkillpointMilestone").PatchAll();
    }
}
