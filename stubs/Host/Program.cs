// Stand-in for the game's executable; it is not the game. It loads the mod folders named on its
// command line as the game does, then reads a player's actions (the verbs below) and console
// commands from standard input until it ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] modFolders)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var host = new GameHost();
        foreach (var folder in modFolders) host.LoadMod(folder);
        host.BuildWindows();
        string line;
        while ((line = Console.ReadLine()) != null) host.Execute(line);
    }
}

public sealed class GameHost
{
    /// <summary>
    /// The clock advances by exactly 0.05 s each frame, so "wait 1" runs round(1 / 0.05) = 20
    /// frames, while the game's frame time varies with its frame rate.
    /// </summary>
    const float FrameTime = 0.05f;
    const float DefaultSpawnDistance = 5f;

    readonly Dictionary<string, IConsoleCommand> commands = new Dictionary<string, IConsoleCommand>(StringComparer.OrdinalIgnoreCase);
    readonly List<Type> types = typeof(XUiController).Assembly.GetTypes().ToList();
    readonly XDocument windows = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "windows.xml"));
    readonly Dictionary<int, EntityAlive> entities = new Dictionary<int, EntityAlive>();
    XUiController menu;
    bool menuOpen;
    EntityPlayerLocal player;
    int nextEntityId = 1;

    public GameHost()
    {
        var core = new GameObject("GameManager");
        UnityEngine.Object.DontDestroyOnLoad(core);
        core.AddComponent<SdtdConsole>();
        GameManager.Instance = core.AddComponent<GameManager>();
    }

    bool InGame => GameManager.Instance.World != null && GameManager.Instance.gameStateManager.IsGameStarted();

    /// <summary>ModInfo.xml, the mod's DLLs (InitMod and console commands), then its Config files.</summary>
    public void LoadMod(string folder)
    {
        var info = XDocument.Load(Path.Combine(folder, "ModInfo.xml")).Root;
        string Value(string name) => (string)info.Element(name)?.Attribute("value");
        var mod = new Mod { Name = Value("Name"), Path = Path.GetFullPath(folder) };
        foreach (var dll in Directory.GetFiles(folder, "*.dll"))
        {
            var name = AssemblyName.GetAssemblyName(dll).Name;
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name)
                           ?? Assembly.LoadFrom(Path.GetFullPath(dll));
            var concrete = assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsInterface).ToList();
            types.AddRange(concrete);
            foreach (var type in concrete.Where(typeof(IModApi).IsAssignableFrom))
                ((IModApi)Activator.CreateInstance(type)).InitMod(mod);
            foreach (var type in concrete.Where(typeof(IConsoleCommand).IsAssignableFrom))
            {
                var command = (IConsoleCommand)Activator.CreateInstance(type);
                foreach (var commandName in command.GetCommands()) commands[commandName] = command;
            }
        }
        var localization = Path.Combine(folder, "Config", "Localization.txt");
        if (File.Exists(localization)) Localization.Load(localization);
        var xui = Path.Combine(folder, "Config", "XUi", "windows.xml");
        if (File.Exists(xui)) XUi.ApplyPatch(windows, XDocument.Load(xui));
        Console.WriteLine($"Loaded mod {Value("DisplayName")} {Value("Version")}");
    }

    /// <summary>Builds the in-game menu once every mod has added to it; Init runs once, down the tree.</summary>
    public void BuildWindows()
    {
        menu = XUi.Build(windows.Root.Element("window"), null, types);
        menu.Init();
    }

    public void Execute(string line)
    {
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            if (commands.TryGetValue(words[0], out var command))
            {
                if (!command.AllowedInMainMenu && !InGame) Console.WriteLine($"'{words[0]}' can't be used in the main menu.");
                else command.Execute(words.Skip(1).ToList(), new CommandSenderInfo());
            }
            else Verb(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
        }
        catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
        {
            Console.WriteLine($"Can't do '{line}': {ex.Message}");
        }
    }

    void Verb(string verb, string[] args)
    {
        if (!InGame && verb is "quitgame" or "spawn" or "hit" or "threat" or "xp" or "menu" or "press" or "close")
        {
            Console.WriteLine($"'{verb}' needs a game: startgame first.");
            return;
        }
        switch (verb)
        {
            case "startgame": StartGame(); break;
            case "quitgame": QuitGame(); break;
            case "spawn": Spawn(int.Parse(args[0]), args.Length > 1 ? float.Parse(args[1]) : DefaultSpawnDistance); break;
            case "hit": Hit(args); break;
            case "threat": player.ThreatLevel.Numeric = float.Parse(args[0]); break;
            case "wait": for (int i = Math.Max(1, (int)Math.Round(float.Parse(args[0]) / FrameTime)); i > 0; i--) Frame(); break;
            case "xp":
                player.Progression.AddLevelExp(int.Parse(args[0]));
                Console.WriteLine($"level {player.Progression.Level}, skill points {player.Progression.SkillPoints}");
                break;
            case "menu": menuOpen = true; menu.OnOpen(); break;
            case "close": menuOpen = false; break;
            case "press": Press(args[0]); break;
            case "screen": Screen(); break;
            default: Console.WriteLine($"Unknown command or verb '{verb}'."); break;
        }
    }

    /// <summary>One frame; while the threat level is up, zombies keep targeting the player.</summary>
    void Frame()
    {
        if (player != null && player.ThreatLevel.Numeric > 0f) player.LastTargetEventTime = Time.time;
        Engine.Frame(FrameTime);
    }

    void StartGame()
    {
        if (InGame) { Console.WriteLine("Already in a game."); return; }
        player = new GameObject("Player").AddComponent<EntityPlayerLocal>();
        player.entityId = nextEntityId++;
        player.EntityName = "Player";
        player.Health = 100;
        player.cameraTransform = new GameObject("Camera").transform;
        player.cameraTransform.position = player.getHeadPosition();
        player.Progression = new Progression(player);
        entities[player.entityId] = player;
        GameManager.Instance.World = new World { primaryPlayer = player };
        GameManager.Instance.gameStateManager.started = true;
        Console.WriteLine($"Entered the world as player {player.entityId}.");
    }

    /// <summary>Back to the main menu: the world's scene is unloaded and a frame of the menu runs.</summary>
    void QuitGame()
    {
        GameManager.Instance.World = null;
        GameManager.Instance.gameStateManager.started = false;
        Engine.UnloadScene();
        entities.Clear();
        player = null;
        menuOpen = false;
        Frame();
        Console.WriteLine("Back at the main menu.");
    }

    void Spawn(int health, float distance)
    {
        var zombie = new GameObject("Zombie").AddComponent<EntityZombie>();
        zombie.entityId = nextEntityId++;
        zombie.EntityName = "zombie";
        zombie.Health = health;
        zombie.position = player.position + new Vector3(distance, 0f, 0f);
        entities[zombie.entityId] = zombie;
        Console.WriteLine($"zombie {zombie.entityId}");
    }

    /// <summary>hit &lt;id&gt; &lt;damage&gt; [item=] [type=] [source=] [owner=&lt;id&gt;|none] [creator=] [head] [crit]</summary>
    void Hit(string[] args)
    {
        if (!entities.TryGetValue(int.Parse(args[0]), out var victim)) { Console.WriteLine($"No entity {args[0]}."); return; }
        var options = args.Skip(2).Select(a => a.Split('=')).ToDictionary(p => p[0].ToLowerInvariant(), p => p.Length > 1 ? p[1] : "");
        string Option(string key) => options.TryGetValue(key, out var value) ? value : null;
        var source = new DamageSourceEntity(
            (EnumDamageSource)Enum.Parse(typeof(EnumDamageSource), Option("source") ?? "External", true),
            (EnumDamageTypes)Enum.Parse(typeof(EnumDamageTypes), Option("type") ?? "None", true),
            Option("owner") == "none" ? -1 : int.Parse(Option("owner") ?? player.entityId.ToString()))
        {
            CreatorEntityId = int.Parse(Option("creator") ?? "-1"),
            AttackingItem = Option("item") is string item ? new ItemValue(ItemType(item)) : null,
            bodyParts = options.ContainsKey("head") ? EnumBodyPartHit.Head : EnumBodyPartHit.None,
        };
        int dealt = victim.DamageEntity(source, int.Parse(args[1]), options.ContainsKey("crit"), 1f);
        Console.WriteLine($"dealt {dealt}, health {victim.Health}");
    }

    /// <summary>The item type of a name, a new ItemClass for a name not known yet.</summary>
    static int ItemType(string name)
    {
        // An unknown name gets a new ItemClass appended to the list, so the first name used
        // becomes type 1 because slot 0 holds null. The game's item types come from its item
        // config, not from first use.
        int type = ItemClass.list.FindIndex(c => c?.Name == name);
        if (type > 0) return type;
        ItemClass.list.Add(new ItemClass { Name = name });
        return ItemClass.list.Count - 1;
    }

    void Press(string id)
    {
        var button = menuOpen ? menu.GetChildById(id) as XUiC_SimpleButton : null;
        if (button == null || !Shown(button)) { Console.WriteLine($"No visible button '{id}'."); return; }
        button.Press();
    }

    static bool Shown(XUiController controller)
    {
        for (var c = controller; c != null; c = c.Parent)
            if (c.viewComponent != null && !c.viewComponent.IsVisible) return false;
        return true;
    }

    /// <summary>What the screen shows: the HUD text, each damage number, the open menu's buttons and labels.</summary>
    void Screen()
    {
        Console.WriteLine("--- screen ---");
        bool any = false;
        foreach (var go in Engine.objects.Where(o => !o.destroyed))
        {
            if (go.GetComponent<Text>() is Text text && text.enabled)
            {
                var scale = text.transform.parent?.GetComponent<CanvasScaler>()?.scaleFactor ?? 1f;
                var at = text.rectTransform.anchoredPosition;
                Console.WriteLine($"HUD at ({at.x:0.##}, {at.y:0.##}) scale {scale:0.00}:");
                foreach (var hudLine in text.text.Split('\n')) Console.WriteLine("  " + hudLine);
                any = true;
            }
            if (go.GetComponent<TextMesh>() is TextMesh number)
            {
                var c = go.GetComponent<Renderer>().material.color;
                var animation = go.GetComponent<MonoBehaviour>()?.GetType().Name;
                var distance = (go.transform.position - player.cameraTransform.position).magnitude;
                Console.WriteLine($"number {number.text} colour ({c.r:0.00}, {c.g:0.00}, {c.b:0.00}) alpha {number.color.a:0.00} size {number.characterSize:0.0000} {distance:0.00} m away {animation}");
                any = true;
            }
        }
        if (menuOpen) any |= PrintMenu(menu);
        if (!any) Console.WriteLine("Nothing on screen.");
    }

    static bool PrintMenu(XUiController controller)
    {
        if (controller.viewComponent != null && !controller.viewComponent.IsVisible) return false;
        bool printed = true;
        if (controller is XUiC_SimpleButton button) Console.WriteLine($"button {controller.viewComponent.ID}: {button.Text}");
        else if (controller.viewComponent is XUiV_Label label) Console.WriteLine($"label{(label.ID != null ? " " + label.ID : "")}: {label.Text}");
        else printed = false;
        foreach (var child in controller.Children) printed |= PrintMenu(child);
        return printed;
    }
}
