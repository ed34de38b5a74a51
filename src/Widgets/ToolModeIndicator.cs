/*
 * Polls the held item's current tool mode every 100 ms and exposes that mode's texture. The
 * texture is null when the item has no modes or the reported index is out of range.
 */
using System;
using Vintagestory.API.Client;

namespace HudUI.Widgets;

public class ToolModeIndicator : IDisposable
{
    private readonly ICoreClientAPI _capi;
    private readonly long _tickId;

    public ToolModeIndicator(ICoreClientAPI capi)
    {
        _capi = capi;
        _tickId = capi.Event.RegisterGameTickListener(OnTick, 100);
    }

    /// <summary>
    /// Set only by OnTick; null until the first tick.
    /// </summary>
    public LoadedTexture? CurrentTexture { get; private set; }

    public void Dispose()
    {
        _capi.Event.UnregisterGameTickListener(_tickId);
    }

    private void OnTick(float dt)
    {
        IClientPlayer player = _capi.World.Player;
        int activeSlotIndex = player.InventoryManager.ActiveHotbarSlotNumber;
        var hotbarInv = player.InventoryManager.GetHotbarInventory();
        var slot = hotbarInv[activeSlotIndex];

        var modes = slot?.Itemstack?.Collectible?.GetToolModes(slot, player, player.CurrentBlockSelection);
        if (modes == null || modes.Length == 0)
        {
            CurrentTexture = null;
            return;
        }

        int modeIndex = slot!.Itemstack.Collectible.GetToolMode(slot, player, player.CurrentBlockSelection);
        // The index is checked against modes.Length: with 3 modes only 0–2 pass, and anything else
        // clears the texture.
        if (modeIndex < 0 || modeIndex >= modes.Length)
        {
            CurrentTexture = null;
            return;
        }

        CurrentTexture = modes[modeIndex].Texture;
    }
}
