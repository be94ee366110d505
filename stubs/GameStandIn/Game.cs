// Stand-in of the game's classes that the mods call; it is not the game. Entities take damage,
// die and level up for real; what the game would show or play is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public interface IModApi
{
    void InitMod(Mod _modInstance);
}

public class Mod
{
    public string Name;
    public string Path;
}

public interface IConsoleCommand
{
    string[] GetCommands();
    bool AllowedInMainMenu { get; }
    void Execute(List<string> _params, CommandSenderInfo _senderInfo);
}

public struct CommandSenderInfo { }

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    public static T Instance { get; private set; }
    private void Awake() => Instance = (T)this;
}

public class SdtdConsole : SingletonMonoBehaviour<SdtdConsole>
{
    public void Output(string _line) => Console.WriteLine(_line);
}

namespace Platform
{
    [Flags]
    public enum DeviceFlag
    {
        StandaloneWindows = 1, StandaloneLinux = 2, StandaloneOSX = 4,
        XBoxSeriesS = 8, XBoxSeriesX = 16, PS5 = 32,
        All = StandaloneWindows | StandaloneLinux | StandaloneOSX | XBoxSeriesS | XBoxSeriesX | PS5
    }
}

public class GameStateManager
{
    internal bool started;
    public bool IsGameStarted() => started;
}

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; internal set; }
    public World World { get; internal set; }
    public GameStateManager gameStateManager = new GameStateManager();

    /// <summary>
    /// The player and alert sound arguments are ignored and only the icon and text are printed,
    /// while the game shows the tooltip on that player's screen and plays the sound.
    /// </summary>
    public static void ShowTooltip(EntityPlayerLocal _player, string _text, string _alertSound, string _icon)
        => Console.WriteLine($"TOOLTIP [{_icon}] {_text}");
}

public class World
{
    internal EntityPlayerLocal primaryPlayer;
    public EntityPlayerLocal GetPrimaryPlayer() => primaryPlayer;
}

public static class Origin
{
    public static Vector3 position;
}

public class EntityAlive : MonoBehaviour
{
    public int entityId;
    public Vector3 position;
    public string EntityName;
    public int Health;
    bool dead;

    public bool IsDead() => dead || Health <= 0;
    public Vector3 getHeadPosition() => position + Vector3.up * 1.6f;

    /// <summary>
    /// Takes the damage from Health, kills the entity when Health reaches 0, and returns the
    /// damage dealt; a corpse takes hits too, its Health staying at 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual int DamageEntity(DamageSource _damageSource, int _strength, bool _criticalHit, float _impulseScale)
    {
        if (IsDead()) return _strength;
        Health = Math.Max(0, Health - _strength);
        if (Health == 0)
            Kill(new DamageResponse { Source = _damageSource, Strength = _strength, Critical = _criticalHit, Fatal = true });
        return _strength;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Kill(DamageResponse _dmResponse)
    {
        dead = true;
    }
}

public class EntityZombie : EntityAlive { }

public class EntityPlayer : EntityAlive { }

public struct ThreatLevel
{
    public float Numeric;
}

public class EntityPlayerLocal : EntityPlayer
{
    public Transform cameraTransform;
    public ThreatLevel ThreatLevel;
    public float LastTargetEventTime;
    public Progression Progression;

    public void PlayOneShot(string _clipName) => Console.WriteLine($"SOUND {_clipName}");
}

public class Progression
{
    const int ExpPerLevel = 100;
    public EntityAlive parent;
    public int Level = 1;
    public int SkillPoints;
    int exp;

    public Progression(EntityAlive _parent) { parent = _parent; }

    /// <summary>Adds experience; every 100 points make a level.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void AddLevelExp(int _exp)
    {
        exp += _exp;
        Level += exp / ExpPerLevel;
        exp %= ExpPerLevel;
    }
}

public enum EnumDamageTypes { None, Bleeding, BloodLoss, Heat, Explosion, Electrical }
public enum EnumDamageSource { External, Internal, Projectile, Block }

[Flags]
public enum EnumBodyPartHit { None = 0, Head = 1 }

public class DamageSource
{
    public EnumDamageSource damageSource;
    public EnumDamageTypes damageType;
    public ItemValue AttackingItem;
    public int ownerEntityId = -1;
    public int CreatorEntityId = -1;
    public EnumBodyPartHit bodyParts;

    public DamageSource(EnumDamageSource _damageSource, EnumDamageTypes _damageType)
    {
        damageSource = _damageSource;
        damageType = _damageType;
    }

    public EnumDamageTypes GetDamageType() => damageType;
    public EnumBodyPartHit GetEntityDamageBodyPart(EntityAlive _entity) => bodyParts;
}

public class DamageSourceEntity : DamageSource
{
    public Vector3 hitTransformPosition;

    public DamageSourceEntity(EnumDamageSource _damageSource, EnumDamageTypes _damageType, int _damageSourceEntityId)
        : base(_damageSource, _damageType)
    {
        ownerEntityId = _damageSourceEntityId;
    }
}

public struct DamageResponse
{
    public DamageSource Source;
    public int Strength;
    public bool Fatal, Critical, Dismember;
}

namespace XMLData
{
    public class Item
    {
        public class ItemData
        {
            public string Name;
        }
    }
}

/// <summary>An item's class; list holds them by item type, type 0 being no item.</summary>
public class ItemClass : XMLData.Item.ItemData
{
    public static readonly List<ItemClass> list = new List<ItemClass> { null };
    public string GetItemName() => Name;
}

public class ItemValue
{
    public int type;
    public ItemValue(int _type, bool _bCreateDefaultParts = false) { type = _type; }
    public ItemClass ItemClass => type > 0 && type < ItemClass.list.Count ? ItemClass.list[type] : null;
}

/// <summary>Each loaded mod's Config/Localization.txt: a header line, then key,english lines.</summary>
public static class Localization
{
    static readonly Dictionary<string, string> texts = new Dictionary<string, string>();

    public static string Get(string _key) => texts.TryGetValue(_key, out var text) ? text : _key;

    internal static void Load(string path)
    {
        foreach (var line in File.ReadAllLines(path).Skip(1))
        {
            var parts = line.Split(new[] { ',' }, 2);
            if (parts.Length == 2) texts[parts[0].Trim()] = parts[1].Trim();
        }
    }
}

public enum EnumGamePrefs { CreativeMenuEnabled }

/// <summary>The host plays a plain game: every game pref, the creative menu among them, is off.</summary>
public static class GamePrefs
{
    public static bool GetBool(EnumGamePrefs _eProperty) => false;
}
