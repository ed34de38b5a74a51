/*
 * Stand-in for the game client (Vintagestory.Client.NoObf.ClientMain): the world, the client API it
 * owns, the player with its inventories, the game clock that runs the tick listeners, frames that
 * draw the opened dialogs in DrawOrder, and the vanilla HUD dialogs it loads and opens at start.
 * It draws nothing and plays no sound: sounds are recorded.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using HydrateOrDiedrate.HUD;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;

namespace Vintagestory.Client.NoObf;

public class ClientMain : IClientWorldAccessor
{
    /// <summary>
    /// A fresh client: the settings, the hotkey table and the translations (from the asset folders)
    /// start anew, then the vanilla HUD dialogs are loaded and opened, with the thirst HUD when
    /// hydrateordiedrate is among the enabled mods.
    /// </summary>
    public ClientMain(IEnumerable<string> assetFolders, string modConfigFolder, params string[] enabledModIds)
    {
        ClientSettings.Reset();
        ScreenManager.hotkeyManager = new();
        RuntimeEnv.GUIScale = 1f;
        Lang.Load(assetFolders);
        Api = new ClientCoreAPI(this, modConfigFolder, enabledModIds);
        BlockAccessor = new BlockAccessor(Api.Event);
        ClientPlayer = new ClientPlayer(Api.Event);

        List<GuiDialog> huds =
            [new HudStatbar(Api), new HudHotbar(Api), new HudElementInteractionHelp(Api), new HudElementBlockAndEntityInfo(Api)];
        if (Api.ModLoader.IsModEnabled("hydrateordiedrate")) huds.Add(new HudElementThirstBar(Api));
        foreach (GuiDialog hud in huds)
        {
            Api.Gui.LoadedGuis.Add(hud);
            hud.TryOpen();
        }
    }

    public ClientCoreAPI Api { get; }
    public ClientPlayer ClientPlayer { get; }
    public IClientPlayer Player => ClientPlayer;
    public long ElapsedMilliseconds { get; private set; }
    public BlockAccessor BlockAccessor { get; }
    public TreeAttribute Config { get; } = new();
    public Random Rand { get; } = new(1);
    public bool MouseGrabbed { get; set; } = true;
    public List<LoadedSound> LoadedSounds { get; } = [];
    public List<SoundAttributes> PlayedSounds { get; } = [];

    public ILoadedSound LoadSound(SoundParams sound)
    {
        LoadedSound loaded = new(sound, Api.Event);
        LoadedSounds.Add(loaded);
        return loaded;
    }

    public void PlaySound(SoundAttributes sound) => PlayedSounds.Add(sound);

    /// <summary>Moves the clock on a millisecond at a time, running the tick listeners that are due.</summary>
    public void AdvanceTime(int milliseconds)
    {
        for (int i = 0; i < milliseconds; i++) Api.Event.Tick(++ElapsedMilliseconds);
    }

    /// <summary>One frame: every opened dialog's OnRenderGUI, in DrawOrder.</summary>
    public void RenderFrame(float deltaTime)
    {
        foreach (GuiDialog dialog in Api.Gui.OpenedGuis.OrderBy(d => d.DrawOrder).ToList())
            if (dialog.IsOpened()) dialog.OnRenderGUI(deltaTime);
    }

    public void MarkPlayerReady() => Api.Event.TriggerPlayerReady();
}

public class ClientCoreAPI : ICoreClientAPI
{
    private readonly ClientMain _world;
    private readonly string _modConfigFolder;

    public ClientCoreAPI(ClientMain world, string modConfigFolder, IEnumerable<string> enabledModIds)
    {
        _world = world;
        _modConfigFolder = modConfigFolder;
        Event = new ClientEventAPI(() => world.ElapsedMilliseconds);
        Render = new RenderAPI(world);
        ModLoader = new ModLoader(enabledModIds);
    }

    public IClientWorldAccessor World => _world;
    public ClientEventAPI Event { get; }
    public GuiAPI Gui { get; } = new();
    public InputAPI Input { get; } = new();
    public RenderAPI Render { get; }
    public ModLoader ModLoader { get; }
    public long ElapsedMilliseconds => _world.ElapsedMilliseconds;

    public T? LoadModConfig<T>(string filename) where T : class
    {
        string path = Path.Combine(_modConfigFolder, filename);
        return File.Exists(path)
            ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
            : null;
    }
}

public class ClientPlayer : IClientPlayer
{
    public ClientPlayer(ClientEventAPI events)
    {
        InventoryManager = new PlayerInventoryManager(events);
        Entity = new EntityPlayer(1, "Player") { Player = this };
    }

    public EntityPlayer Entity { get; }
    public PlayerInventoryManager InventoryManager { get; }
    public BlockSelection? CurrentBlockSelection { get; set; }
    public EntitySelection? CurrentEntitySelection { get; set; }
    public PlayerWorldData WorldData { get; } = new();
}

/// <summary>Client settings; setting ShowBlockInteractionHelp calls the watchers of "showBlockInteractionHelp".</summary>
public class ClientSettings
{
    private static bool _showBlockInteractionHelp = true;
    private readonly Dictionary<string, List<Delegate>> _watchers = new();

    public static ClientSettings Inst { get; private set; } = new();

    public static bool ShowBlockInteractionHelp
    {
        get => _showBlockInteractionHelp;
        set
        {
            _showBlockInteractionHelp = value;
            foreach (Action<bool> watcher in Inst._watchers.GetValueOrDefault("showBlockInteractionHelp") ?? [])
                watcher(value);
        }
    }

    public void AddWatcher<T>(string key, Action<T> onChanged)
    {
        if (!_watchers.TryGetValue(key, out var watchers)) _watchers[key] = watchers = [];
        watchers.Add(onChanged);
    }

    internal static void Reset()
    {
        Inst = new();
        _showBlockInteractionHelp = true;
    }
}

/// <summary>
/// A sound that plays nowhere: it records being started, stopped, faded out and disposed. A fade calls
/// its callback once its seconds have passed on the game clock.
/// </summary>
public class LoadedSound(SoundParams sound, ClientEventAPI events) : ILoadedSound
{
    public SoundParams Params { get; } = sound;
    public bool IsPlaying { get; private set; }
    public bool FadedOut { get; private set; }
    public bool IsDisposed { get; private set; }

    public void Start() => IsPlaying = true;

    public void Stop() => IsPlaying = false;

    public void Dispose() => IsDisposed = true;

    public void FadeIn(float seconds, Action<ILoadedSound> onFaded) => CallAfter(seconds, onFaded);

    public void FadeOut(float seconds, Action<ILoadedSound> onFaded)
    {
        FadedOut = true;
        CallAfter(seconds, onFaded);
    }

    private void CallAfter(float seconds, Action<ILoadedSound> onFaded)
    {
        long id = 0;
        id = events.RegisterGameTickListener(_ =>
        {
            events.UnregisterGameTickListener(id);
            onFaded(this);
        }, (int)(seconds * 1000));
    }
}

public class HudStatbar(ICoreClientAPI capi) : GuiDialog(capi)
{
    public override EnumDialogType DialogType => EnumDialogType.HUD;
}

public class HudHotbar(ICoreClientAPI capi) : GuiDialog(capi)
{
    public override EnumDialogType DialogType => EnumDialogType.HUD;
}

/// <summary>The vanilla interaction help; it records each frame it draws.</summary>
public class HudElementInteractionHelp(ICoreClientAPI capi) : GuiDialog(capi)
{
    public int DrawCount { get; private set; }

    public override EnumDialogType DialogType => EnumDialogType.HUD;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnRenderGUI(float deltaTime) => DrawCount++;
}

/// <summary>The vanilla block info; it composes (and records that) when the player's target changes.</summary>
public class HudElementBlockAndEntityInfo : GuiDialog
{
    private object? _lastTarget;

    public HudElementBlockAndEntityInfo(ICoreClientAPI capi) : base(capi) =>
        capi.Event.RegisterGameTickListener(OnTick, 15);

    public int ComposeCount { get; private set; }

    public override EnumDialogType DialogType => EnumDialogType.HUD;

    private void OnTick(float dt)
    {
        IClientPlayer player = capi.World.Player;
        object? target = (object?)player.CurrentEntitySelection?.Entity ?? player.CurrentBlockSelection?.Position;
        if (Equals(target, _lastTarget)) return;
        _lastTarget = target;
        ComposeBlockInfoHud();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ComposeBlockInfoHud() => ComposeCount++;
}
