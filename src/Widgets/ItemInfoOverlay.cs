/*
 * Shows the name of the newly selected item, centered above the hotbar, for about 3.5 seconds.
 * Active-slot changes and modifications of the active hotbar slot both go through ShowForSlot.
 * ShowForSlot resolves the slot, records the stack's id, size and class, and makes the name
 * visible. A 20 ms game tick listener hides it once the time runs out, and Build renders nothing
 * while hidden.
 */
using Gui.Core.Layout;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using OpenTK.Mathematics;
using Vintagestory.API.Client;

namespace HudUI.Widgets;

public class ItemInfoOverlay(ICoreClientAPI capi) : StatefulWidget
{
    public ICoreClientAPI Capi { get; } = capi;

    public override State CreateState()
    {
        return new ItemInfoOverlayState();
    }
}

internal class ItemInfoOverlayState : State<ItemInfoOverlay>
{
    private string _itemName = "";
    /// <summary>
    /// These fields record the last shown stack so OnSlotModified can ignore modifications that
    /// leave id, size and class unchanged.
    /// </summary>
    private Vintagestory.API.Common.EnumItemClass _prevItemClass;
    private int _prevItemId;
    /// <summary>
    /// Last slot index passed through ShowForSlot; -1 means none yet.
    /// </summary>
    private int _prevSlotIndex = -1;

    private int _prevStackSize = 99999;
    /// <summary>
    /// ElapsedMilliseconds at the moment the name became visible; OnTick measures the timeout from
    /// it.
    /// </summary>
    private long _shownAtMs;
    private long _tickId;
    private bool _visible;

    public override void InitState()
    {
        base.InitState();
        Widget.Capi.Event.AfterActiveSlotChanged += OnActiveSlotChanged;
        Widget.Capi.World.Player.InventoryManager.GetOwnInventory("hotbar").SlotModified += OnSlotModified;
        _tickId = Widget.Capi.Event.RegisterGameTickListener(OnTick, 20);
    }

    private void OnActiveSlotChanged(Vintagestory.API.Common.ActiveSlotChangeEventArgs ev)
    {
        ShowForSlot(ev.ToSlot);
    }

    private void OnSlotModified(int slotId)
    {
        // Only re-show if the active slot was modified and the item changed
        IClientPlayer player = Widget.Capi.World.Player;
        // Changes to any other slot, including non-active hotbar slots, are ignored.
        if (slotId != player.InventoryManager.ActiveHotbarSlotNumber) return;

        var itemstack = player.InventoryManager.ActiveHotbarSlot?.Itemstack;
        // An emptied active slot returns here without hiding the current name.
        if (itemstack == null) return;

        // Skip if the stack is unchanged
        if (itemstack.StackSize == _prevStackSize && itemstack.Id == _prevItemId && itemstack.Class == _prevItemClass) return;

        // The active slot is the one ShowForSlot last showed, so its deduplication is reset first.
        _prevSlotIndex = -1;
        ShowForSlot(player.InventoryManager.ActiveHotbarSlotNumber);
    }

    private void ShowForSlot(int slotIndex)
    {
        // Deduplicate
        if (slotIndex == _prevSlotIndex) return;
        // Recorded before the slot is read, so an empty slot also counts as shown and is skipped
        // on the next identical index.
        _prevSlotIndex = slotIndex;

        IClientPlayer player = Widget.Capi.World.Player;
        var hotbar = player.InventoryManager.GetOwnInventory("hotbar");
        var backpack = player.InventoryManager.GetOwnInventory("backpack");

        int hasOffhand = !hotbar[10].Empty ? 1 : 0;
        // Same numbering as the hotbar widget. With an item in hotbar slot 10, indexes up to 10
        // read the hotbar and 11 maps to backpack[0]; without it, 10 maps to backpack[0].
        var slot = slotIndex < 10 + hasOffhand ? hotbar[slotIndex] : backpack[slotIndex - 10 - hasOffhand];

        if (slot?.Itemstack != null)
        {
            var stack = slot.Itemstack;
            _prevItemId = stack.Id;
            _prevStackSize = stack.StackSize;
            _prevItemClass = stack.Class;

            string name = stack.GetName();
            SetState(() =>
            {
                _itemName = name;
                _visible = true;
                _shownAtMs = Widget.Capi.ElapsedMilliseconds;
            });
        }
        else
        {
            // An empty slot hides the banner at once instead of waiting for the timeout.
            SetState(() => { _visible = false; });
        }
    }

    private void OnTick(float dt)
    {
        if (!_visible) return;

        long elapsed = Widget.Capi.ElapsedMilliseconds - _shownAtMs;
        // Example: shown at 10000 ms, the name is hidden by the first tick after 13500 ms, which
        // with 20 ms ticks is within about 20 ms of the limit.
        if (elapsed > 3500)
            SetState(() => { _visible = false; });
    }

    public override Widget Build(BuildContext context)
    {
        // An empty SizedBox stands in while hidden or when the name is empty.
        if (!_visible || _itemName.Length == 0)
            return new SizedBox();

        var style = new TextStyle
        {
            FontSize = 16,
            Color = new Vector4(1, 1, 1, 1),
            OutlineWidth = 0.2f,
            OutlineColor = new Vector4(0.1f, 0.07f, 0.05f, 1f),
            Align = TextAlignment.Center,
        };

        var children = new System.Collections.Generic.List<Widget>
        {
            new Text(_itemName, style),
        };

        return new Padding(
            EdgeInsets.Only(0, 0, 0, 8),
            new Column(0, MainAxisAlignment.Start, CrossAxisAlignment.Center, MainAxisSize.Min, children));
    }

    public override void Dispose()
    {
        Widget.Capi.Event.AfterActiveSlotChanged -= OnActiveSlotChanged;
        Widget.Capi.Event.UnregisterGameTickListener(_tickId);
        // Null-conditional access lets disposal finish even when the player or its inventory
        // manager is no longer available.
        var hotbarInv = Widget.Capi.World.Player?.InventoryManager?.GetOwnInventory("hotbar");
        if (hotbarInv != null) hotbarInv.SlotModified -= OnSlotModified;
        base.Dispose();
    }
}
