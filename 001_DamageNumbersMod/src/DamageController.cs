using UnityEngine;
using HarmonyLib;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using DamageNumbersMod.Data;

public sealed class DamageController : MonoBehaviour
{
    private string _lastDisplayedHudText = "";
    private int _lastFrameNumber = -1;
    private int _stackCountThisFrame = 0;
    private const float StackedNumberVerticalOffset = 0.07f;
    private int _shotgunPelletCountThisFrame = 0;

    private static DamageController _inst;
    public static bool VerboseLogging { get; private set; }

    /// <summary>
    /// Null flips verbose logging, a value sets it; the new state is reported on the console.
    /// </summary>
    public static void ToggleVerboseLogging(bool? enabled = null)
    {
        VerboseLogging = enabled ?? !VerboseLogging;
        SdtdConsole.Instance.Output($"[DamageNumbers] Verbose logging {(VerboseLogging ? "ON" : "OFF")}.");
    }

    public const float DefaultUniversalMergeWindow = 1.5f;
    public static float UniversalMergeWindow
    {
        get => DamageNumbersConfig.UniversalMergeWindow;
        set => DamageNumbersConfig.UniversalMergeWindow = value;
    }
    public const float DefX = 400f, DefY = -100f;
    private HudPresenter _hudPresenter;
    private DpsCalculator _dpsCalculator;
    private CorpseTracker _corpseTracker;
    // --- Gestionnaires modulaires ---
    private DirectFireHandler _directFireHandler;
    private ProjectileExplosionHandler _projectileExplosionHandler;
    private MolotovHandler _molotovHandler;
    private RoboticTurretHandler _roboticTurretHandler;

    private List<IDamageEventHandler> _allHandlers; // Liste de tous les gestionnaires pour des opérations en lot

    private float _lastHudEventTime;
    private bool _wasInCombat;

    public static DamageController GetController()
    {
        return _inst;
    }

    #region Character Size Calculation
    /// <summary>
    /// Maps damage and distance to a TextMesh characterSize. Damage is clamped to 5..500 and lerped
    /// to a 0.5x..2x scale of 0.04, so 5 dmg gives 0.02 and 500 dmg gives 0.08. Beyond 15m a second
    /// multiplier grows linearly from 1x at 15m to 6x at 60m and stays at 6x past 60m.
    /// </summary>
    private float CalculateCharacterSize(int damageAmount, float distanceToPlayer)
    {
        // --- 1. Calcul de la taille de base en fonction des dégâts ---
        
        // 1. Clamper les dégâts dans notre plage utile
        float clampedDamage = Mathf.Clamp(damageAmount, 5f, 500f);
    
        // 2. Normaliser les dégâts dans une plage de 0.0 (pour 5 dmg) à 1.0 (pour 500 dmg)
        float damageRatio = (clampedDamage - 5f) / 495f;
    
        // 3. Interpoler linéairement la taille de base
        float startScale = 0.5f;
        float maxScale = 2f;
        // 252 dmg gives a ratio of about 0.5 and a scale of about 1.25.
        float damageScale = Mathf.Lerp(startScale, maxScale, damageRatio);
    
        // 4. Appliquer le multiplicateur à la taille de base
        float baseSize = 0.04f * damageScale;

        // --- 2. Calcul de la taille supplémentaire en fonction de la distance ---
    
        float distanceMultiplier = 1f; 
    
        // On applique cette logique seulement si le zombie est loin
        if (distanceToPlayer > 15f) // 15m est notre distance de base
        {
            // Clamper la distance dans notre plage d'effet de 15m à 60m
            float clampedDistance = Mathf.Clamp(distanceToPlayer, 15f, 60f);

            // Normaliser la distance pour obtenir un ratio de 0.0 (à 15m) à 1.0 (à 60m)
            float distanceRatio = (clampedDistance - 15f) / 45f;
        
            // On interpole de 1x (pas de changement) à 6 (taille max)
            float endScale = 6f;
            // Worked example: 37.5m gives a ratio of 0.5, so the multiplier is 3.5, and 100 dmg at
            // 37.5m comes to about 0.0315 * 3.5 * FloatyScale.
            distanceMultiplier = Mathf.Lerp(1f, endScale, distanceRatio);
        }

        // --- 3. Appliquer les deux multiplicateurs ---
        
        return baseSize * distanceMultiplier * DNSettings.FloatyScale;
    }
    #endregion

    #region Floating Damage Numbers
    /// <summary>
    /// Only the exact values 69 and 420 get a suffix; every other amount, including zero and
    /// negatives, is printed as a plain integer.
    /// </summary>
    private string FormatDamageText(int damageAmount)
    {
        if (damageAmount == 69) return "69 nice";
        if (damageAmount == 420) return "420 LOL";
        return damageAmount.ToString();
    }

    /// <summary>
    /// Creates one pellet number. The pellet counter is shared across the frame and reset in
    /// Update, so each pellet that lands in the same frame gets a different outward angle.
    /// </summary>
    public void CreateShotgunDamageNumber(Vector3 worldPosition, int damageAmount, bool isCrit, float distanceToPlayer)
    {
        Color numberColor = isCrit ? Color.yellow : Color.white;

        GameObject damageNumberObject = new GameObject($"ShotgunDamageNumber_{damageAmount}");
        damageNumberObject.layer = 2;
        // Positions are stored relative to Origin.position, so the world hit point is shifted into
        // the same space as the other created objects.
        damageNumberObject.transform.position = worldPosition - Origin.position;

        TextMesh textMesh = damageNumberObject.AddComponent<TextMesh>();
        textMesh.text = FormatDamageText(damageAmount);
        textMesh.characterSize = CalculateCharacterSize(damageAmount, distanceToPlayer);
        textMesh.fontSize = 48;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;

        Renderer renderer = damageNumberObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            Material material = renderer.material;
            // Queue 3000 is Unity's Transparent queue, so the text draws after opaque geometry.
            material.renderQueue = 3000;
            material.color = numberColor;
        }

        if (DNSettings.UseShotgunAnimation)
        {
            ShotgunDamageNumber shotgunNumber = damageNumberObject.AddComponent<ShotgunDamageNumber>();
            // Chaque plomb de la frame part dans une direction différente (angle d'or)
            float pelletAngle = _shotgunPelletCountThisFrame * 137.5f % 360f;
            shotgunNumber.OutwardDirection = Quaternion.Euler(0f, 0f, pelletAngle) * Vector3.right;
        }
        else damageNumberObject.AddComponent<FloatingDamageNumber>();

        // Incremented even when the plain animation is used, so the angle sequence depends on the
        // number of pellets in the frame, not on the animation setting.
        _shotgunPelletCountThisFrame++;
    }

    /// <summary>
    /// Numbers created in the same frame are stacked upward by 0.07 per earlier number, so the
    /// third number in a frame sits 0.14 above the hit point. Only this method stacks; the other
    /// creators ignore the counter.
    /// </summary>
    public void CreateFloatingDamageNumber(Vector3 worldPosition, int damageAmount, Color textColor, float distanceToPlayer)
    {
        // Empilement vertical des nombres apparus pendant la même frame
        if (Time.frameCount == _lastFrameNumber)
        {
            _stackCountThisFrame++;
        }
        else
        {
            _stackCountThisFrame = 0;
            // This shares _lastFrameNumber with Update, which resets the counters when the frame
            // changes, so whichever runs first in a frame starts the stack at zero.
            _lastFrameNumber = Time.frameCount;
        }

        Vector3 stackedPosition = worldPosition + Vector3.up * _stackCountThisFrame * StackedNumberVerticalOffset;

        GameObject damageNumberObject = new GameObject($"FloatingDamageNumber_{damageAmount}");
        damageNumberObject.layer = 2;
        damageNumberObject.transform.position = stackedPosition - Origin.position;

        TextMesh textMesh = damageNumberObject.AddComponent<TextMesh>();
        textMesh.text = FormatDamageText(damageAmount);
        textMesh.characterSize = CalculateCharacterSize(damageAmount, distanceToPlayer);
        textMesh.fontSize = 48;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;

        Renderer renderer = damageNumberObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            Material material = renderer.material;
            material.renderQueue = 3000;
            material.color = textColor;
        }

        damageNumberObject.AddComponent<FloatingDamageNumber>();
    }

    public void CreateDrippingDamageNumber(Vector3 worldPosition, int damageAmount, float distanceToPlayer)
    {
        GameObject damageNumberObject = new GameObject($"DrippingDamageNumber_{damageAmount}");
        damageNumberObject.layer = 2;
        damageNumberObject.transform.position = worldPosition - Origin.position;

        TextMesh textMesh = damageNumberObject.AddComponent<TextMesh>();
        textMesh.text = FormatDamageText(damageAmount);
        textMesh.characterSize = CalculateCharacterSize(damageAmount, distanceToPlayer);
        textMesh.fontSize = 48;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;

        Renderer renderer = damageNumberObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            Material material = renderer.material;
            material.renderQueue = 3000;
            material.color = Color.red;
        }

        if (DNSettings.UseBleedAnimation) damageNumberObject.AddComponent<DrippingDamageNumber>();
        else damageNumberObject.AddComponent<FloatingDamageNumber>();
    }

    public void CreateWispyDamageNumber(Vector3 worldPosition, int damageAmount, float distanceToPlayer)
    {
        GameObject damageNumberObject = new GameObject($"WispyDamageNumber_{damageAmount}");
        damageNumberObject.layer = 2;
        damageNumberObject.transform.position = worldPosition - Origin.position;

        TextMesh textMesh = damageNumberObject.AddComponent<TextMesh>();
        textMesh.text = FormatDamageText(damageAmount);
        textMesh.characterSize = CalculateCharacterSize(damageAmount, distanceToPlayer);
        textMesh.fontSize = 48;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;

        Renderer renderer = damageNumberObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            Material material = renderer.material;
            material.renderQueue = 3000;
            material.color = new Color(1f, 0.5f, 0f); // Orange
        }

        if (DNSettings.UseFireAnimation) damageNumberObject.AddComponent<WispyDamageNumber>();
        else damageNumberObject.AddComponent<FloatingDamageNumber>();
    }

    public void CreateExplosiveDamageNumber(Vector3 worldPosition, int damageAmount, bool isHeadshot, float distanceToPlayer)
    {
        GameObject damageNumberObject = new GameObject($"ExplosiveDamageNumber_{damageAmount}");
        damageNumberObject.layer = 2;
        // Explosion numbers spawn 0.5 units above the hit point; zapping numbers spawn 0.75 above.
        damageNumberObject.transform.position = worldPosition + Vector3.up * 0.5f - Origin.position;

        TextMesh textMesh = damageNumberObject.AddComponent<TextMesh>();
        textMesh.text = FormatDamageText(damageAmount);
        textMesh.characterSize = CalculateCharacterSize(damageAmount, distanceToPlayer);
        textMesh.fontSize = 48;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;

        Renderer renderer = damageNumberObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            Material material = renderer.material;
            material.renderQueue = 3000;
     
            material.color = isHeadshot ? new Color(1f, 0.8f, 0.2f) : new Color(1f, 0.2f, 0f); // Or vif ou Orange/rouge
         
        }
        
        if (DNSettings.UseExplosiveAnimation) damageNumberObject.AddComponent<ExplosiveDamageNumber>();
        else damageNumberObject.AddComponent<FloatingDamageNumber>();
    }
    
    public void CreateZoomingDamageNumber(Vector3 worldPosition, int damageAmount, bool isHeadshot, float distanceToPlayer)
    {
        // La logique de couleur est simplifiée car on se base sur isHeadshot
        Color numberColor = isHeadshot ? Color.yellow : Color.white;
    
        GameObject damageNumberObject = new GameObject($"ZoomingDamageNumber_{damageAmount}");
        damageNumberObject.layer = 2;
        damageNumberObject.transform.position = worldPosition - Origin.position;

        TextMesh textMesh = damageNumberObject.AddComponent<TextMesh>();
        textMesh.text = FormatDamageText(damageAmount);

        // On prend la taille de base calculée par le système standard...
        float standardSize = CalculateCharacterSize(damageAmount, distanceToPlayer);
    
        // ...et on la multiplie par notre facteur de zoom.
        textMesh.characterSize = standardSize * 2.2f;
        
        textMesh.fontSize = 48;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;

        Renderer renderer = damageNumberObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            Material material = renderer.material;
            material.renderQueue = 3000;
            material.color = numberColor;
        }

        if (DNSettings.UseBowAnimation) damageNumberObject.AddComponent<ZoomingDamageNumber>();
        else damageNumberObject.AddComponent<FloatingDamageNumber>();
    }
    public void CreateZappingDamageNumber(Vector3 worldPosition, int damageAmount, float distanceToPlayer)
    {
        GameObject damageNumberObject = new GameObject($"ZappingDamageNumber_{damageAmount}");
        damageNumberObject.layer = 2;
        damageNumberObject.transform.position = worldPosition + Vector3.up * 0.75f - Origin.position; // Spawn un peu plus haut que les autres

        TextMesh textMesh = damageNumberObject.AddComponent<TextMesh>();
        textMesh.text = FormatDamageText(damageAmount);
        textMesh.characterSize = CalculateCharacterSize(damageAmount, distanceToPlayer);
        textMesh.fontSize = 48;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;

        Renderer renderer = damageNumberObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            Material material = renderer.material;
            material.renderQueue = 3000;
            material.color = Color.blue;
        }
        
        if (DNSettings.UseRoboAnimation) damageNumberObject.AddComponent<ZappingDamageNumber>();
        else damageNumberObject.AddComponent<FloatingDamageNumber>();
    }
    #endregion

    #region Initialization
    /// <summary>
    /// Creates a single persistent controller. The guard makes repeat calls no-ops, and
    /// DontDestroyOnLoad keeps it alive across scene loads.
    /// </summary>
    public static void Initialize()
    {
        if (_inst != null) return;

        GameObject go = new GameObject("DamageNumbersController");
        UnityEngine.Object.DontDestroyOnLoad(go);
        _inst = go.AddComponent<DamageController>();
        UnityEngine.Debug.Log("[DamageNumbers] Controller proactively initialized.");
    }
    #endregion

    #region Public API
    /// <summary>
    /// Pushes one damage event to the HUD logic. It is dropped outside a started game, and it is
    /// dropped with an error if Initialize has not run yet.
    /// </summary>
    public static void Push(
        DamageSource src, int dD, bool kill, bool crit, bool wasCorpse,
        int pDmg, int hBef, EntityAlive vic)
    {
        // The gate only checks that a game is loaded and running.
        if (GameManager.Instance?.World == null || !GameManager.Instance.gameStateManager.IsGameStarted())
            return;

        if (_inst == null)
        {
            UnityEngine.Debug.LogError("[DamageNumbers] Push called but controller was not initialized!");
            return;
        }
        _inst.Register(src, dD, kill, crit, wasCorpse, pDmg, hBef, vic);
    }

    public static bool IsZombieRecordedDead(int id) => _inst?._corpseTracker.IsRecorded(id) ?? false;
    public static void RecordZombieDead(int id)
    {
        _inst?._corpseTracker.Record(id);
    }

    /// <summary>
    /// If handlers or the DPS calculator still hold data, the HUD is only shown again; otherwise
    /// all state is wiped and filled with sample events for every handler.
    /// </summary>
    public static void ShowTestDisplay()
    {
        if (_inst == null)
        {
            UnityEngine.Debug.LogWarning("[DamageNumbers] Cannot show test display. Controller not yet initialized.");
            return;
        }

        if (_inst.AnyDataToDisplay())
        {
            DamageHUD.SetVisible(true);
            PingHUDEndTime();
            SingletonMonoBehaviour<SdtdConsole>.Instance.Output("[DamageNumbers] Redisplaying current damage data.");
            return;
        }

        // The reset runs before the samples are added, because ResetAllState also hides the HUD,
        // which is why it is made visible again right after.
        _inst.ResetAllState();
        DamageHUD.SetVisible(true);
        
        long totalTestDamage = 0;

        // --- 1. Simuler un tir de snipe ---
        var sniperTargets = new Dictionary<int, int> { {152, 1} };
        var sniperKills = new HashSet<int> { 152 };
        _inst._directFireHandler.PushToHistory(sniperTargets, 0, sniperKills, 0, 1); 
        totalTestDamage += 152;

        // --- 2. Simuler un tir de pompe (plusieurs cibles, un kill) ---
        var shotgunTargets = new Dictionary<int, int> { {25, 3}, {28, 4} };
        var shotgunKills = new HashSet<int> { 28 };
        _inst._directFireHandler.PushToHistory(shotgunTargets, 1, shotgunKills, 75, 3);
        totalTestDamage += 187;
        
        // --- 3. Simuler des dégâts de tourelle (incluant un crit/kill) ---
        _inst._roboticTurretHandler.HandleHit(100, 999, 100, 15, 15, false, false);
        _inst._roboticTurretHandler.HandleHit(100, 999, 85, 18, 18, true, false);
        _inst._roboticTurretHandler.HandleHit(100, 999, 67, 67, 120, false, true);
        // The three turret hits total 15 + 18 + 67 = 100.
        totalTestDamage += 100;

        // --- 4. Simuler des dégâts de DoT (incluant un tick de réveil et un kill) ---
        _inst._molotovHandler.HandleTick(8, false, 0, -1); // Wake up
        _inst._molotovHandler.HandleTick(8, false, 0, -1);
        _inst._molotovHandler.HandleTick(9, true, 5, -1); // Kill avec overkill
        // Ticks of 8 + 8 + 9 = 25.
        totalTestDamage += 25; // Total des dégâts appliqués

        _inst._molotovHandler.HandleTick(10, false, 0, -1); // Wake up
        _inst._molotovHandler.HandleTick(10, false, 0, -1);
        _inst._molotovHandler.HandleTick(11, true, 20, -1); // Kill avec overkill
        // Ticks of 10 + 10 + 11 = 31.
        totalTestDamage += 31; // Total des dégâts appliqués
        
        // --- 5. Ajouter artificiellement de l'historique DPS ---
        _inst._dpsCalculator.AddDamage((int)totalTestDamage);

        PingHUDEndTime();
        SingletonMonoBehaviour<SdtdConsole>.Instance.Output("[DamageNumbers] Test display activated with all possible elements.");
        if (VerboseLogging) UnityEngine.Debug.Log("[DamageNumbers] Test display activated with all possible elements.");
    }

    public static void PingHUDEndTime()
    {
        if (_inst != null)
        {
            // Any ping restarts the 30 second inactivity timer in CheckVisibility.
            _inst._lastHudEventTime = Time.time;
            _inst.Redraw(); // Redessine pour refléter un timer ou un état à jour
        }
    }
    #endregion

    #region MonoBehaviour
    void Awake()
    {
        // Awake sets the instance itself, so a controller added without Initialize still becomes
        // the one that Push uses.
        _inst = this;
        DamageHUD.Build();
        RectTransform myRT = DamageHUD.GetRectTransform();
        if (myRT != null) myRT.anchoredPosition = new Vector2(DNSettings.HudPosX, DNSettings.HudPosY);
        
        UniversalMergeWindow = DNSettings.MergeWindow;
        _hudPresenter = new HudPresenter();
        _dpsCalculator = new DpsCalculator();
        _corpseTracker = new CorpseTracker();

        // --- Gestion des gestionnaires ---
        _directFireHandler = new DirectFireHandler();
        _molotovHandler = new MolotovHandler();
        // The explosion handler receives the direct-fire and molotov handlers, so those two must
        // be built before it.
        _projectileExplosionHandler = new ProjectileExplosionHandler(_directFireHandler, _molotovHandler);
        _roboticTurretHandler = new RoboticTurretHandler();

        _allHandlers =
        [
            _directFireHandler,
            _projectileExplosionHandler,
            _molotovHandler,
            _roboticTurretHandler
        ];
        
        // The reset sets _lastHudEventTime to -39, so the HUD starts already expired and hidden.
        ResetAllState();
    }

    void Update()
    {
        // --- PORTE LOGIQUE UNIFIÉE POUR LE NETTOYAGE ---
        // Si aucune partie n'est en cours, on réinitialise l'état une seule fois.
        if (GameManager.Instance?.World == null || !GameManager.Instance.gameStateManager.IsGameStarted())
        {
            // On vérifie un état résiduel pour ne faire le reset que lors de la transition
            if (_wasInCombat || _dpsCalculator.IsActive) ResetAllState();
            return;
        }
        
        // --- LOGIQUE DE TICK (UNIQUEMENT SI UNE PARTIE EST EN COURS) ---
        
        // --- LOGIQUE DE RESET PAR FRAME ---
        if (Time.frameCount != _lastFrameNumber)
        {
            _stackCountThisFrame = 0; // Le compteur d'empilement vertical
            _shotgunPelletCountThisFrame = 0; // Le compteur de variation angulaire
            _lastFrameNumber = Time.frameCount;
        }
        
        HandleCombatState();
        if (_allHandlers != null)
        {
            foreach (var handler in _allHandlers)
            {
                handler.Update();
            }
        }
        // Purge runs after the handlers update, once per frame, only while a game is running.
        _corpseTracker.Purge();
        _dpsCalculator.PurgeOldEntries();
        
        // La visibilité du HUD n'est plus gérée par la mort du joueur, seulement par l'inactivité
        if (!_wasInCombat) CheckVisibility();
        
        if (DamageHUD.IsVisible()) Redraw();
    }
    #endregion

    #region Internal Logic
    private void Register(
        DamageSource src, int dD, bool kill, bool crit, bool wasCorpse,
        int pDmg, int hBef, EntityAlive vic)
    {
        // --- 1. Extraction des Informations Fondamentales ---
        int victimId = vic.entityId;
        // A missing field falls back to -1, and a missing local player gives -2, so an absent
        // owner is never taken for an absent player.
        int srcOwner = src != null ? (int?)DamageHelpers.GetField(src, "ownerEntityId") ?? -1 : -1;
        int srcCreator = src != null ? (int?)DamageHelpers.GetField(src, "CreatorEntityId") ?? -1 : -1;
        int srcItemId = (DamageHelpers.GetField(src, "AttackingItem") as ItemValue)?.type ?? 0;
        var lp = GameManager.Instance.World?.GetPrimaryPlayer();
        int lpId = lp?.entityId ?? -2; // Utiliser un defaut différent de -1 si le joueur n'est pas trouvé.

        if (VerboseLogging)
            UnityEngine.Debug.Log(
                $"[DN_LOG] Reg START: VID={victimId},Dmg={dD},Kill={kill},Crit={crit},OID={srcOwner},CID={srcCreator},AIID={srcItemId}");

        // --- 2. Garde-fou pour les Cadavres Déjà Touchés ---
        if (wasCorpse && !kill && _corpseTracker.WasHitOnCorpse(victimId))
        {
            if (VerboseLogging) UnityEngine.Debug.Log("[DN_LOG] Reg: Hit old corpse. Ignored.");
            return;
        }

        // --- 3. Gestion de l'État de Combat ---
        if (vic.IsDead() && (!_corpseTracker.IsRecorded(victimId) || kill))
            _corpseTracker.Record(victimId);
            
        _lastHudEventTime = Time.time;

        // --- 4. CLASSIFICATION ET ALIMENTATION DPS ---
        DamageCategory category = DamageClassifier.Classify(src, dD, srcOwner, srcCreator, lpId);
            
        // On l'exécute avant de déléguer la logique spécifique.
        if (dD > 0 && (category == DamageCategory.PlayerDirect || 
                       category == DamageCategory.PlayerProjectileExplosion || 
                       category == DamageCategory.PlayerMolotov||
                       category == DamageCategory.PlayerRobotic))
        {
            _dpsCalculator.AddDamage(dD);
            if (VerboseLogging) UnityEngine.Debug.Log($"[DN_LOG_DPS] Added {dD} damage to DPS from category {category}.");
        }

        // --- 5. RAMEAU DE TRAITEMENT (Par Catégorie) ---
        bool shouldRedraw = true;

        switch (category)
        {
            case DamageCategory.PlayerMolotov:
                // La logique Molotov utilise pDmg/hBef pour calculer l'overkill.
                _molotovHandler.HandleTick(dD, kill, Math.Max(0, pDmg - hBef), victimId);
                break;

            case DamageCategory.PlayerProjectileExplosion:
                _projectileExplosionHandler.HandleHit(srcOwner, srcItemId, victimId, dD, kill, crit, pDmg, hBef);
                break;
            
            case DamageCategory.PlayerRobotic:
                _roboticTurretHandler.HandleHit(victimId, 0, hBef, dD, pDmg, crit, kill);
                break;
            
            case DamageCategory.PlayerDirect:
                _directFireHandler.HandleHit(srcItemId, victimId, dD, kill, crit, pDmg, hBef);
                break;

            case DamageCategory.Bleed:
            case DamageCategory.Environment:
                // Dégâts sur soi, chutes, etc. : pas de logique de traitement spécifique.
                break;
            
            default:
                // Source inconnue ou non-joueur. On ne la traite pas.
                if (VerboseLogging) UnityEngine.Debug.Log($"[DN_LOG] Reg: Category '{category}' not displayed.");
                shouldRedraw = false;
                break;
        }

        // --- 6. RAFFRAÎCHISSEMENT DE L'AFFICHAGE ---
        if (shouldRedraw)
        {
            if (!DamageHUD.IsVisible()) DamageHUD.SetVisible(true);
            Redraw();
        }
    }


    private void Redraw()
    {
        if (!DamageHUD.IsInitialized()) return;

        string newText = _hudPresenter.GenerateHudText(_dpsCalculator, _lastHudEventTime, _wasInCombat,
            _molotovHandler, _roboticTurretHandler, _projectileExplosionHandler, _directFireHandler);

        // The text is logged only when it changes, to keep per-frame redraws out of the log.
        if (VerboseLogging && newText != _lastDisplayedHudText)
        {
            UnityEngine.Debug.Log($"[DN_LOG] Redraw: FINAL TEXT (len {newText.Length}):\n'{newText}'");
        }

        _lastDisplayedHudText = newText;
        DamageHUD.SetText(newText);
    }

    private void ResetAllState()
    {
        if (DamageHUD.IsInitialized()) DamageHUD.SetVisible(false);
        _dpsCalculator?.Clear();
        _corpseTracker?.Clear();
        if (_allHandlers != null)
        {
            foreach (var handler in _allHandlers)
            {
                handler.Reset();
            }
        }
        // -39 is more than 30 seconds in the past, so the HUD counts as already expired.
        _lastHudEventTime = -39f;
        _wasInCombat = false;
        _lastDisplayedHudText = "";
    }

    private void CheckVisibility()
    {
        // Le timer de notification prend le pas sur le timer de durée de vie du DPS.
        if (DamageHUD.IsVisible() && Time.time - _lastHudEventTime > 30f)
        {
            if (VerboseLogging) UnityEngine.Debug.Log(
                $"[DN_LOG] Hiding HUD: Inactivity timer ({30f}s) expired.");
            DamageHUD.SetVisible(false);
        }
    }
    #endregion

    #region Combat State Management and Helpers

    private void HandleCombatState()
    {
        var primaryPlayer = GameManager.Instance.World?.GetPrimaryPlayer();

        if (primaryPlayer == null)
        {
            if (_wasInCombat)
            {
                _wasInCombat = false;
                if (VerboseLogging) UnityEngine.Debug.Log("[DN_COMBAT_LOG] === FIGHT END (Player is null) ===");
            }
            return;
        }

        // Détection de combat
        var isNowInCombat = primaryPlayer.ThreatLevel.Numeric > 0f && primaryPlayer.LastTargetEventTime > 0f &&
                            (Time.time - primaryPlayer.LastTargetEventTime < 10f);

        // Transition de "Pas en combat" à "En combat" 
        if (isNowInCombat && !_wasInCombat)
        {
            if (VerboseLogging)
                UnityEngine.Debug.Log(
                    $"[DN_COMBAT_LOG] === FIGHT START (ThreatLevel > 0 and recent TargetEvent) ===");
            
            // New-fight hooks run only on the out-of-combat to in-combat transition, never on
            // every combat frame.
            _dpsCalculator.StartNewFight();

            if (_allHandlers != null) 
            {
                foreach (var handler in _allHandlers)
                {
                    handler.OnNewFight();
                }
            }
            
        }
        else if (!isNowInCombat && _wasInCombat)
        {
            if (VerboseLogging)
                UnityEngine.Debug.Log($"[DN_COMBAT_LOG] === FIGHT END (ThreatLevel or TargetEvent timed out) ===");
        }

        _wasInCombat = isNowInCombat;
    }

    private bool AnyDataToDisplay()
    {
        // Itère sur tous les gestionnaires pour voir s'il y a des données stockées
        foreach (var handler in _allHandlers)
        {
            if (handler.HasDataToDisplay())
            {
                return true;
            }
        }
        // De plus, il faut vérifier si le DPS a des valeurs dans son historique
        return _dpsCalculator.HasDpsToShow();
    }
    #endregion
}
