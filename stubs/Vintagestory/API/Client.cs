/*
 * Stand-in for the game's Vintagestory.API.Client: the client API, world and player interfaces,
 * dialogs, hotkeys, sounds, the event API with its game tick listeners, the GUI registry and the
 * render matrices of a camera at the player's eyes.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Vintagestory.Client;

namespace Vintagestory.API.Client;

public interface ICoreClientAPI
{
    IClientWorldAccessor World { get; }
    ClientEventAPI Event { get; }
    GuiAPI Gui { get; }
    InputAPI Input { get; }
    RenderAPI Render { get; }
    ModLoader ModLoader { get; }
    long ElapsedMilliseconds { get; }

    /// <summary>The JSON file of that name in the ModConfig folder; null when there is none.</summary>
    T? LoadModConfig<T>(string filename) where T : class;
}

public interface IClientWorldAccessor
{
    IClientPlayer Player { get; }
    long ElapsedMilliseconds { get; }
    BlockAccessor BlockAccessor { get; }
    TreeAttribute Config { get; }
    Random Rand { get; }
    ILoadedSound LoadSound(SoundParams sound);
    void PlaySound(SoundAttributes sound);
}

public interface IClientPlayer
{
    EntityPlayer Entity { get; }
    PlayerInventoryManager InventoryManager { get; }
    BlockSelection? CurrentBlockSelection { get; }
    EntitySelection? CurrentEntitySelection { get; }
    PlayerWorldData WorldData { get; }
}

public class PlayerWorldData
{
    public EnumGameMode CurrentGameMode { get; set; } = EnumGameMode.Survival;
}

/// <summary>
/// The hotbar (12 slots: 0–9, 10 the extra slot that shifts the numbering when filled, 11 the
/// offhand) and the backpack. Setting the active slot raises AfterActiveSlotChanged.
/// </summary>
public class PlayerInventoryManager(ClientEventAPI events)
{
    private readonly Dictionary<string, InventoryBase> _inventories = new()
    {
        [GlobalConstants.hotBarInvClassName] = new(12),
        [GlobalConstants.backpackInvClassName] = new(4),
    };
    private int _activeSlot;

    public int ActiveHotbarSlotNumber
    {
        get => _activeSlot;
        set
        {
            int from = _activeSlot;
            _activeSlot = value;
            events.TriggerAfterActiveSlotChanged(new ActiveSlotChangeEventArgs(from, value));
        }
    }

    public ItemSlot? ActiveHotbarSlot
    {
        get
        {
            IInventory hotbar = GetHotbarInventory();
            int extra = hotbar[10]!.Empty ? 0 : 1;
            return _activeSlot < 10 + extra
                ? hotbar[_activeSlot]
                : GetOwnInventory(GlobalConstants.backpackInvClassName)[_activeSlot - 10 - extra];
        }
    }

    public IInventory GetOwnInventory(string className) => _inventories[className];

    public IInventory GetHotbarInventory() => _inventories[GlobalConstants.hotBarInvClassName];
}

public interface ICustomInteractionHelpPositioning
{
    Vec3d? GetInteractionHelpPosition();
}

public interface ILoadedSound
{
    void Start();
    void Stop();
    void Dispose();
    void FadeIn(float seconds, Action<ILoadedSound> onFaded);
    void FadeOut(float seconds, Action<ILoadedSound> onFaded);
}

/// <summary>
/// Holds only a name here; the game's LoadedTexture carries a GPU texture id and the texture's
/// width and height.
/// </summary>
public class LoadedTexture(string name)
{
    public string Name { get; } = name;
}

public enum EnumDialogType { Dialog, HUD }

/// <summary>A dialog of the client; opening and closing update the client's list of opened dialogs.</summary>
public abstract class GuiDialog(ICoreClientAPI capi)
{
    protected ICoreClientAPI capi = capi;

    public virtual EnumDialogType DialogType => EnumDialogType.Dialog;

    public virtual double DrawOrder => 0.1;

    public bool IsOpened() => capi.Gui.OpenedGuis.Contains(this);

    public virtual bool TryOpen()
    {
        if (IsOpened()) return false;
        capi.Gui.OpenedGuis.Add(this);
        OnGuiOpened();
        return true;
    }

    public virtual bool TryClose()
    {
        if (!capi.Gui.OpenedGuis.Remove(this)) return false;
        OnGuiClosed();
        return true;
    }

    public virtual void OnGuiOpened() { }

    public virtual void OnGuiClosed() { }

    /// <summary>
    /// Draws nothing here, whereas the game's base dialog renders each of its composers every
    /// frame.
    /// </summary>
    public virtual void OnRenderGUI(float deltaTime) { }

    public virtual bool ShouldReceiveKeyboardEvents() => true;

    public virtual bool ShouldReceiveMouseEvents() => true;

    public virtual void Dispose() { }
}

public class GuiAPI
{
    public List<GuiDialog> LoadedGuis { get; } = [];
    public List<GuiDialog> OpenedGuis { get; } = [];
}

public class KeyCombination
{
    public int KeyCode { get; set; }
    public bool Ctrl { get; set; }
    public bool Shift { get; set; }

    /// <summary>Codes from 240 on are mouse buttons: 240 left, 241 middle, 242 right.</summary>
    public bool IsMouseButton(int keyCode) => keyCode >= 240;

    /// <summary>
    /// Printable key codes come out as their character, other keys as "Key n" and mouse buttons as
    /// "Mouse n"; the game takes key and mouse-button names from its own tables, so these strings
    /// differ from the in-game ones.
    /// </summary>
    public string PrimaryAsString() =>
        IsMouseButton(KeyCode) ? $"Mouse {KeyCode - 240}" : KeyCode is > 32 and < 127 ? ((char)KeyCode).ToString() : $"Key {KeyCode}";

    public override string ToString() => (Ctrl ? "Ctrl + " : "") + (Shift ? "Shift + " : "") + PrimaryAsString();
}

public class HotKey(KeyCombination mapping)
{
    public KeyCombination? CurrentMapping { get; set; } = mapping;
    public Func<KeyCombination, bool>? Handler { get; set; }
}

public class InputAPI
{
    public HotKey? GetHotKeyByCode(string code) => ScreenManager.hotkeyManager.GetHotKeyByCode(code);
}

public delegate bool IsPlayerReadyDelegate(ref EnumHandling handling);

public delegate void BlockChangedDelegate(BlockPos pos, Block? oldBlock);

/// <summary>
/// Game tick listeners run by the client's clock (see ClientMain.AdvanceTime), and the events the
/// client raises.
/// </summary>
public class ClientEventAPI(Func<long> clock)
{
    private readonly List<TickListener> _listeners = [];
    private long _nextId;

    public event Action<ActiveSlotChangeEventArgs>? AfterActiveSlotChanged;
    public event BlockChangedDelegate? BlockChanged;
    public event IsPlayerReadyDelegate? IsPlayerReady;

    public long RegisterGameTickListener(Action<float> onGameTick, int millisecondInterval)
    {
        _listeners.Add(new TickListener(++_nextId, onGameTick, millisecondInterval) { LastCall = clock() });
        return _nextId;
    }

    public void UnregisterGameTickListener(long listenerId) => _listeners.RemoveAll(l => l.Id == listenerId);

    /// <summary>Calls every listener whose interval has passed, with its dt in seconds.</summary>
    internal void Tick(long now)
    {
        foreach (var listener in _listeners.ToArray())
        {
            long last = listener.LastCall;
            if (now - last < listener.Interval || !_listeners.Contains(listener)) continue;
            listener.LastCall = now;
            listener.OnTick((now - last) / 1000f);
        }
    }

    internal void TriggerAfterActiveSlotChanged(ActiveSlotChangeEventArgs args) => AfterActiveSlotChanged?.Invoke(args);

    internal void TriggerBlockChanged(BlockPos pos, Block? oldBlock) => BlockChanged?.Invoke(pos, oldBlock);

    internal void TriggerPlayerReady()
    {
        foreach (IsPlayerReadyDelegate handler in IsPlayerReady?.GetInvocationList() ?? [])
        {
            EnumHandling handling = EnumHandling.PassThrough;
            handler(ref handling);
        }
    }

    private sealed record TickListener(long Id, Action<float> OnTick, int Interval)
    {
        public long LastCall { get; set; }
    }
}

/// <summary>Frame size and the perspective matrices (column-major) of a camera at the player's eyes.</summary>
public class RenderAPI(IClientWorldAccessor world)
{
    /// <summary>
    /// Field of view and clip planes are fixed here, while the game takes its field of view from
    /// the client settings.
    /// </summary>
    private const double FieldOfView = 70 * Math.PI / 180, Near = 0.01, Far = 1000;

    /// <summary>
    /// Stays 1920×1080 unless set, while the game reports the size of its actual frame buffer.
    /// </summary>
    public int FrameWidth { get; set; } = 1920;
    public int FrameHeight { get; set; } = 1080;

    public double[] PerspectiveProjectionMat
    {
        get
        {
            double f = 1 / Math.Tan(FieldOfView / 2);
            var m = new double[16];
            m[0] = f * FrameHeight / FrameWidth;
            m[5] = f;
            m[10] = (Far + Near) / (Near - Far);
            m[11] = -1;
            m[14] = 2 * Far * Near / (Near - Far);
            return m;
        }
    }

    public double[] PerspectiveViewMat
    {
        get
        {
            EntityPlayer entity = world.Player.Entity;
            double[] eye = [entity.Pos.X, entity.Pos.Y + entity.EyeHeight, entity.Pos.Z];
            double[] f =
            [
                Math.Sin(entity.Pos.Yaw) * Math.Cos(entity.Pos.Pitch), Math.Sin(entity.Pos.Pitch),
                Math.Cos(entity.Pos.Yaw) * Math.Cos(entity.Pos.Pitch),
            ];
            double[] s = Normalize([-f[2], 0, f[0]]);   // forward × up
            double[] u = [s[1] * f[2] - s[2] * f[1], s[2] * f[0] - s[0] * f[2], s[0] * f[1] - s[1] * f[0]];
            var m = new double[16];
            for (int i = 0; i < 3; i++)
            {
                m[i * 4] = s[i];
                m[i * 4 + 1] = u[i];
                m[i * 4 + 2] = -f[i];
            }
            m[12] = -Dot(s, eye);
            m[13] = -Dot(u, eye);
            m[14] = Dot(f, eye);
            m[15] = 1;
            return m;
        }
    }

    private static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];

    private static double[] Normalize(double[] v)
    {
        double length = Math.Sqrt(Dot(v, v));
        return [v[0] / length, v[1] / length, v[2] / length];
    }
}
