/*
 * Stand-in for the game client's hotkey table (Vintagestory.Client): hotkeys by code with their key
 * combinations and handlers; the host presses a hotkey by its code.
 */
using Vintagestory.API.Client;

namespace Vintagestory.Client;

public static class ScreenManager
{
    public static HotKeyManager hotkeyManager = new();
}

public class HotKeyManager
{
    private readonly Dictionary<string, HotKey> _hotkeys = new();

    /// <summary>The default table: hotbarslot1…10 on 1…9 and 0, fliphandslots on F, blockinteractionhelp on H.</summary>
    public HotKeyManager()
    {
        for (int i = 1; i <= 10; i++) RegisterHotKey($"hotbarslot{i}", '0' + i % 10);
        RegisterHotKey("fliphandslots", 'F');
        RegisterHotKey("blockinteractionhelp", 'H');
    }

    public void RegisterHotKey(string code, int keyCode, bool ctrl = false, bool shift = false) =>
        _hotkeys[code] = new HotKey(new KeyCombination { KeyCode = keyCode, Ctrl = ctrl, Shift = shift });

    public HotKey? GetHotKeyByCode(string code) => _hotkeys.GetValueOrDefault(code);

    public void SetHotKeyHandler(string code, Func<KeyCombination, bool> handler, bool strobe = false) =>
        _hotkeys[code].Handler = handler;

    /// <summary>Presses the hotkey: calls its handler with its key combination.</summary>
    public bool TriggerHotKey(string code) =>
        _hotkeys[code] is { Handler: { } handler } hotkey && handler(hotkey.CurrentMapping!);
}
