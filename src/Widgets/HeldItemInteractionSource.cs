/*
 * Keeps the list of resolved interactions for the item in the player's active hotbar slot and
 * notifies listeners when that list is replaced. It recomputes when the active slot switches, and
 * when the active slot is modified unless it still holds the same item id. Dispose unhooks both
 * event subscriptions.
 */
using System.Collections.Generic;
using Gui.Widgets.Framework;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace HudUI.Widgets;

internal sealed class HeldItemInteractionSource : ChangeNotifier
{
    private readonly ICoreClientAPI _capi;
    private readonly IInventory _hotbarInv;
    /// <summary>
    /// Holds 0 after an empty slot has been seen. Otherwise it holds the item id from the last
    /// Resolve.
    /// </summary>
    private int _prevItemId;
    private List<ResolvedInteraction> _interactions = new();

    public HeldItemInteractionSource(ICoreClientAPI capi)
    {
        _capi = capi;
        _hotbarInv = capi.World.Player.InventoryManager.GetOwnInventory(GlobalConstants.hotBarInvClassName)!;
        capi.Event.AfterActiveSlotChanged += OnSlotChanged;
        _hotbarInv.SlotModified += OnSlotModified;
        // Resolving once here fills the list before any slot event fires.
        Resolve();
    }

    public IReadOnlyList<ResolvedInteraction> Interactions => _interactions;

    private void OnSlotChanged(ActiveSlotChangeEventArgs ev) => Resolve();

    private void OnSlotModified(int slotId)
    {
        int activeSlot = _capi.World.Player.InventoryManager.ActiveHotbarSlotNumber;
        // Changes to other hotbar slots are ignored.
        if (slotId != activeSlot) return;

        var stack = _capi.World.Player.InventoryManager.ActiveHotbarSlot?.Itemstack;
        // A stack with an unchanged id, such as one whose count changed, skips rebuilding. An
        // emptied slot gives a null stack, so it falls through and clears the list.
        if (stack != null && stack.Id == _prevItemId) return;

        Resolve();
    }

    private void Resolve()
    {
        var slot = _capi.World.Player.InventoryManager.ActiveHotbarSlot;
        if (slot?.Itemstack is null)
        {
            _prevItemId = 0;
            // Returning when the list is already empty avoids a needless notification.
            if (_interactions.Count == 0) return;
            _interactions = new List<ResolvedInteraction>();
            NotifyListeners();
            return;
        }

        _prevItemId = slot.Itemstack.Id;

        var help = slot.Itemstack.Collectible.GetHeldInteractionHelp(slot);
        if (help == null || help.Length == 0)
        {
            if (_interactions.Count == 0) return;
            _interactions = new List<ResolvedInteraction>();
            NotifyListeners();
            return;
        }

        // A fresh list is assigned rather than mutating the old one. Anyone still holding the
        // previous IReadOnlyList keeps an unchanged snapshot.
        var resolved = new List<ResolvedInteraction>();
        InteractionResolver.Resolve(_capi, help, null, null, resolved);
        _interactions = resolved;
        NotifyListeners();
    }

    public override void Dispose()
    {
        _capi.Event.AfterActiveSlotChanged -= OnSlotChanged;
        _hotbarInv.SlotModified -= OnSlotModified;
        base.Dispose();
    }
}
