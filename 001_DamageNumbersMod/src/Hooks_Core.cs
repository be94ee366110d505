/*
 * Two Harmony patches on EntityAlive feed the damage display. The Kill prefix marks an entity
 * whose health is at or below zero as dead in the controller's corpse tracker, once per entity id.
 * The DamageEntity prefix captures the victim's health and alive state before the game applies the
 * hit. The postfix uses that snapshot to work out the damage to show, spawns a floating number for
 * living zombies based on damage type and settings, then forwards hits on non-player victims to
 * DamageController.Push for the HUD. Exceptions in the postfix are logged and swallowed.
 */
using UnityEngine;
using HarmonyLib;
using System;
using DamageNumbersMod.Data;

[HarmonyPatch(typeof(EntityAlive), "Kill", new Type[] { typeof(DamageResponse) })]
internal static class Hook_EntityAlive_Kill
{
    // Harmony binds __instance and _dmResponse by name; as a prefix this runs before the game's
    // Kill body, so Health is read as it stood when Kill was called.
    private static void Prefix(EntityAlive __instance, DamageResponse _dmResponse)
    {
        if (__instance == null)
        {
            if (DamageController.VerboseLogging) Debug.LogWarning("[DN_LOG]Kill(DR).Pre:__instance NULL.");
            return;
        }

        if (DamageController.VerboseLogging)
        {
            Debug.Log(
                $"[DN_LOG]Kill(DR).Pre:VID={__instance.entityId},N='{__instance.EntityName}',H={__instance.Health},Dead={__instance.IsDead()}");
            Debug.Log(
                $"[DN_LOG]Kill(DR)Det:Str={_dmResponse.Strength},Fat={_dmResponse.Fatal},Crit={_dmResponse.Critical},Dism={_dmResponse.Dismember}.Src:{DamageHelpers.DumpSrc(_dmResponse.Source)}");
        }

        // The recorded-dead check stops a repeated Kill on the same entity from recording it
        // again.
        if (__instance.Health <= 0 && !DamageController.IsZombieRecordedDead(__instance.entityId))
        {
            DamageController.RecordZombieDead(__instance.entityId);
            if (DamageController.VerboseLogging) Debug.Log($"[DN_LOG]Kill(DR).Pre:VID={__instance.entityId} rec dead.");
        }
    }
}

[HarmonyPatch(typeof(EntityAlive), nameof(EntityAlive.DamageEntity))]
internal static class Hook_DamageEntity
{
    /// <summary>
    /// Harmony hands this out __state to the postfix of the same call; without the pre-hit health
    /// the postfix could not tell a killing blow from a hit on a corpse.
    /// </summary>
    private static void Prefix(EntityAlive __instance, out DamageEntityState __state)
    {
        __state = new DamageEntityState
            { WasAlive = __instance.Health > 0, OriginalHealth = __instance.Health };
    }

    private static void Postfix(
        EntityAlive __instance,
        DamageSource _damageSource,
        int _strength,
        bool _criticalHit,
        float _impulseScale,
        ref int __result,
        DamageEntityState __state)
    {
        try
        {
            // --- 1. CALCUL DES DÉGÂTS FATAUX ---
            bool becameDead = __state.WasAlive && __instance.IsDead();
            // On a killing hit the pre-hit health is shown instead of __result: a zombie at 30
            // health hit for a __result of 80 shows 30.
            int damageAmount = becameDead ? __state.OriginalHealth : __result;

            var controller = DamageController.GetController();

            // --- 2. LOGIQUE D'AFFICHAGE FLOTTANT ---
            if (damageAmount > 0 && __instance is EntityZombie && controller != null && __state.WasAlive)
            {
                // Without a primary player the distance is 0, which stays under the 15 m threshold
                // in CalculateCharacterSize and so leaves the size unscaled by distance.
                var player = GameManager.Instance.World?.GetPrimaryPlayer();
                float distanceToPlayer = player != null
                    ? Vector3.Distance(player.position, __instance.position)
                    : 0f;

                var damageType = _damageSource.GetDamageType();
                bool isExplosive = DamageHelpers.IsExplosive(_damageSource);
                bool isShotgun = DamageHelpers.IsShotgun(_damageSource);
                bool isBowOrCrossbow = DamageHelpers.IsBowOrCrossbow(_damageSource);
                var bodyPartHit = _damageSource.GetEntityDamageBodyPart(__instance);
                // Bitwise test, so any body-part mask that includes the Head flag counts as a
                // headshot.
                bool isHeadshot = (bodyPartHit & EnumBodyPartHit.Head) > 0;

                Vector3 spawnPosition;
                // An entity source with a recorded hit point spawns the number there; every other
                // source falls back to the victim's head position.
                if (_damageSource is DamageSourceEntity damageSourceEntity && damageSourceEntity.hitTransformPosition != Vector3.zero)
                {
                    spawnPosition = damageSourceEntity.hitTransformPosition;
                }
                else
                {
                    spawnPosition = __instance.getHeadPosition();
                }

                // Order matters: bleed is checked first, then explosive, fire, bow and shotgun,
                // and a source that fits several types takes the first match; a type switched
                // off shows no number at all.
                if (damageType == EnumDamageTypes.Bleeding) // bleeding 
                {
                    if (!DNSettings.ShowBleedDamage) { }
                    else if (DNSettings.UseBleedAnimation) controller.CreateDrippingDamageNumber(spawnPosition, damageAmount, distanceToPlayer);
                    else controller.CreateFloatingDamageNumber(spawnPosition, damageAmount, Color.red, distanceToPlayer);
                }
                else if (isExplosive)
                {
                    if (!DNSettings.ShowExplosiveDamage) { }
                    else if (DNSettings.UseExplosiveAnimation)
                        controller.CreateExplosiveDamageNumber(spawnPosition, damageAmount, isHeadshot, distanceToPlayer);
                    else
                        // On passe la couleur simple à la version standard
                        controller.CreateFloatingDamageNumber(spawnPosition, damageAmount, isHeadshot ? Color.yellow : new Color(1f, 0.2f, 0f), distanceToPlayer);
                }
                else if (damageType == EnumDamageTypes.Heat) // Brûlure
                {
                    if (!DNSettings.ShowFireDamage) { }
                    else if (DNSettings.UseFireAnimation) controller.CreateWispyDamageNumber(spawnPosition, damageAmount, distanceToPlayer);
                    else controller.CreateFloatingDamageNumber(spawnPosition, damageAmount, new Color(1f, 0.5f, 0f), distanceToPlayer);
                }
                else if (isBowOrCrossbow && DNSettings.ShowDefaultDamage)
                {
                    // On passe le booléen isHeadshot à la fonction
                    if (DNSettings.UseBowAnimation)
                        controller.CreateZoomingDamageNumber(spawnPosition, damageAmount, isHeadshot, distanceToPlayer);
                    else
                    {
                        // Pour la version standard, on détermine la couleur ici
                        Color color = isHeadshot ? Color.yellow : Color.white;
                        controller.CreateFloatingDamageNumber(spawnPosition, damageAmount, color, distanceToPlayer);
                    }
                }
                else if (isShotgun && DNSettings.ShowDefaultDamage)
                {
                    // ON DÉTERMINE D'ABORD L'ÉTAT "CRIT" POUR LES DEUX TYPES D'ANIMATIONS
                    bool isConsideredCrit = _criticalHit || isHeadshot;

                    // Both animation paths use the combined flag, so a headshot pellet turns
                    // yellow even without a critical hit.
                    if (DNSettings.UseShotgunAnimation)
                    {
                        // The controller's per-frame pellet counter sets each pellet's outward
                        // angle, so pellets from one blast spread apart.
                        controller.CreateShotgunDamageNumber(spawnPosition, damageAmount, isConsideredCrit, distanceToPlayer);
                    }
                    else
                    {
                        Color shotColor = isConsideredCrit ? Color.yellow : Color.white;
                        controller.CreateFloatingDamageNumber(spawnPosition, damageAmount, shotColor, distanceToPlayer);
                    }
                }
                    else
                    {
                        // Also reached when a bow or shotgun hit has ShowDefaultDamage off,
                        // because that setting sits in those branch conditions; the source is then
                        // reclassified, and a PlayerRobotic result can still show under
                        // ShowRoboDamage.
                        int srcOwner = (int?)DamageHelpers.GetField(_damageSource, "ownerEntityId") ?? -1;
                        int srcCreator = (int?)DamageHelpers.GetField(_damageSource, "CreatorEntityId") ?? -1;
                        int lpId = player?.entityId ?? -2;
                        // Mirrors Register's extraction and defaults: -1 for a missing owner or
                        // creator and -2 for a missing player, so an absent player never matches
                        // an absent owner.
                        var fallbackCategory = DamageClassifier.Classify(_damageSource, damageAmount, srcOwner, srcCreator, lpId);
                    
                        if (fallbackCategory == DamageCategory.PlayerRobotic && DNSettings.ShowRoboDamage)
                        {
                            if (DNSettings.UseRoboAnimation) controller.CreateZappingDamageNumber(spawnPosition, damageAmount, distanceToPlayer);
                            else controller.CreateFloatingDamageNumber(spawnPosition, damageAmount, Color.blue, distanceToPlayer);
                        }
                        else if (fallbackCategory == DamageCategory.PlayerDirect && DNSettings.ShowDefaultDamage)
                        {
                            // C'est le cas pour des armes génériques non classées
                            Color color = isHeadshot ? Color.yellow : Color.white;
                            controller.CreateFloatingDamageNumber(spawnPosition, damageAmount, color, distanceToPlayer);
                        }
                    }
            }

            // --- 3. GESTION DE LA LOGIQUE HUD ---
            if (__instance is EntityPlayer && damageAmount > 0)
            {
                // C'est un dégât reçu, pas un coup porté. On ignore pour le HUD.
                return;
            }

            // A lethal hit with zero damage still continues so the kill reaches the HUD; damage
            // taken by players returned just above.
            if (damageAmount <= 0 && !becameDead)
            {
                // Pas de dégâts, pas de mort, on ignore.
                return;
            }

            // wasCorpse is passed as !WasAlive, and _strength goes in as pDmg, so handlers derive
            // overkill as strength minus pre-hit health.
            DamageController.Push(
                _damageSource,
                damageAmount,
                becameDead,
                _criticalHit,
                !__state.WasAlive,
                _strength,
                __state.OriginalHealth,
                __instance);
        }
        catch (Exception ex)
        {
            // Logging here instead of rethrowing keeps a display error from escaping into the
            // game's DamageEntity call.
            Debug.LogError("[DN_ERROR]DE.Post:" + ex.Message + "\n" + ex.StackTrace);
        }
    }
}
