/*
 * Renders the player's hotbar HUD: a fading popup with the held item's name and interaction help,
 * above a row with the offhand slot, ten hotbar slots and a backpack grid. InitState opens the
 * hotbar and backpack inventories and hands both to one SlotController that every slot widget
 * shares. It also subscribes to active-slot and slot-modified events. A slot change updates the
 * selection through SetState, refreshes hotbar sounds, sets the held item name and restarts the
 * five-second hide animation, which drives the popup's opacity through an AnimatedBuilder. Dispose
 * detaches the same handlers and disposes the helpers created in InitState.
 */
using System;
using System.Collections.Generic;
using Gui.Core.Layout;
using Gui.Rendering.Text;
using Gui.Widgets.Animations;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace HudUI.Widgets;

internal class HotbarWidgetState : State<HotbarWidget>
{
    /// <summary>
    /// Raw active slot number from the player's inventory manager. Values of 10 and up point into
    /// the backpack grid after the offhand adjustment made in Build.
    /// </summary>
    private int _activeSlot;
    private IInventory _backpackInv = null!;
    private SlotController _controller = null!;
    private AnimationController _heldItemHideController = null!;
    private CurvedAnimation _heldItemHideCurved = null!;
    private Tween<float> _heldItemHideTween = null!;
    /// <summary>
    /// Holds the held item's display name, which Build reads each time the popup animation
    /// rebuilds.
    /// </summary>
    private ValueNotifier<string?> _heldItemName = null!;
    private HeldItemInteractionSource _heldItemSource = null!;
    private IInventory _hotbarInv = null!;
    private HotbarSoundManager _soundManager = null!;
    private ToolModeIndicator _toolMode = null!;

    public override void InitState()
    {
        base.InitState();
        ICoreClientAPI capi = Widget.Capi;
        IClientPlayer player = capi.World.Player;

        _hotbarInv = player.InventoryManager.GetOwnInventory(GlobalConstants.hotBarInvClassName);
        _backpackInv = player.InventoryManager.GetOwnInventory(GlobalConstants.backpackInvClassName);
        // Both inventories are opened for the player before the controller starts watching them.
        _hotbarInv.Open(player);
        _backpackInv.Open(player);

        // This one controller is passed to every HotbarSlot and to the BackpackGrid, so all slot
        // widgets share it.
        _controller = new SlotController(capi);
        _controller.WatchInventory(_hotbarInv);
        _controller.WatchInventory(_backpackInv);

        _soundManager = new HotbarSoundManager(capi);
        _toolMode = new ToolModeIndicator(capi);

        // Track active slot changes
        _activeSlot = player.InventoryManager.ActiveHotbarSlotNumber;
        // Seeded from the current slot before subscribing, so the first Build highlights the right
        // slot without waiting for an event.
        capi.Event.AfterActiveSlotChanged += OnActiveSlotChanged;

        // Sync sounds when inventory notifies us
        _hotbarInv.SlotModified += OnHotbarSlotModified;

        // Held item name popup — shows for 5s after slot switch
        _heldItemSource = new HeldItemInteractionSource(capi);
        string? initialName = player.InventoryManager.ActiveHotbarSlot?.GetStackName();
        _heldItemName = new ValueNotifier<string?>(initialName);
        // The ticker comes from the owning element, so the state must already be attached to an
        // element when InitState runs.
        _heldItemHideController = new AnimationController(TimeSpan.FromMilliseconds(5000),
            Element!.Owner!.GetTickerProvider());
        // EaseInQuint keeps the popup almost opaque and makes it fade late. At 2.5 s the curve is
        // 0.5^5 ≈ 0.03, giving opacity ≈ 0.97; at 4 s it is 0.8^5 ≈ 0.33, giving ≈ 0.67.
        _heldItemHideCurved = new CurvedAnimation(_heldItemHideController, Curves.EaseInQuint);
        // Starting the run from 0 on creation shows the initial item name briefly, just as after a
        // slot switch.
        _heldItemHideController.Forward(0);
        _heldItemHideTween = new FloatTween(1f, 0f);
    }

    private void OnActiveSlotChanged(ActiveSlotChangeEventArgs ev)
    {
        // Only the selection index goes through SetState; the name and the animation below are
        // updated directly.
        SetState(() => { _activeSlot = ev.ToSlot; });

        // Update hotbar sounds when switching hotbar slot
        _soundManager.Update();

        // Update held item popup + animation
        IClientPlayer player = Widget.Capi.World.Player;
        _heldItemName.Value = player.InventoryManager.ActiveHotbarSlot?.GetStackName();
        // Restarting from 0 resets the fade, so repeated switches keep the popup fully visible.
        _heldItemHideController.Forward(0);

        // Notify the animation manager of the new active slot
        if (player.Entity.AnimManager is PlayerAnimationManager pam)
            pam.OnActiveSlotChanged(player.InventoryManager.ActiveHotbarSlot);
    }

    private void OnHotbarSlotModified(int slotId)
    {
        _soundManager.Update();
    }

    public override Widget Build(BuildContext context)
    {
        // 1 when hotbar slot 10 holds an item, 0 otherwise; this shifts where backpack slot
        // numbers begin.
        int hasOffhand = !_hotbarInv[10].Empty ? 1 : 0;
        // Example: with hasOffhand = 1 and active slot 13, the grid highlights backpack cell 2.
        // Any active slot below 11 yields -1, so no backpack cell is selected.
        int backpackActiveIdx = _activeSlot >= 10 + hasOffhand ? _activeSlot - 10 - hasOffhand : -1;

        return new Column(
            0,
            MainAxisAlignment.Start,
            CrossAxisAlignment.Center,
            MainAxisSize.Min,
            key: new ValueKey<string>("hud.hotbar.column"),
            children:
            [
                new AnimatedBuilder(_heldItemHideController, _ =>
                {
                    // Popup: held item name (fades at the end)
                    float opacity = _heldItemHideTween.Evaluate(_heldItemHideCurved);
                    // Opacity wraps both the interaction help and the name, so they fade together;
                    // a null name shows as empty text.
                    return new Opacity(opacity,
                        new Column(0, MainAxisAlignment.Start, CrossAxisAlignment.Center, MainAxisSize.Min,
                        [
                            new HeldItemInteractionHelp(Widget.Capi, _heldItemSource, null),
                            new SizedBox(null, 4),
                            new VtmlText(_heldItemName.Value ?? "", new TextStyle
                                { FontSize = 14, Color = new Vector4(0.96f, 0.94f, 0.9f, 1) })
                        ])
                    );
                }),
                new SizedBox(null, 6),

                // Main bar
                new Row(0, MainAxisAlignment.Start, CrossAxisAlignment.End, MainAxisSize.Min,
                    BuildHotbarRow(hasOffhand, backpackActiveIdx)),

                new SizedBox(null, 21)
            ]);
    }

    /// <summary>
    /// Builds the row left to right: padding, the offhand slot (hotbar index 11) with the
    /// flip-hands key label, the configured gap, hotbar slots 0–9 separated by 2-unit gaps, then
    /// the backpack grid.
    /// </summary>
    private List<Widget> BuildHotbarRow(int hasOffhand, int backpackActiveIdx)
    {
        var list = new List<Widget>();

        // Left padding
        list.Add(new SizedBox(4, null));

        // Offhand slot
        list.Add(new HotbarSlot(_hotbarInv[11], _controller, GetHotkeyText("fliphandslots"), false));

        // Gap after offhand (configurable)
        list.Add(new SizedBox(HudUiConfig.Current.OffhandGap));

        // 10 hotbar slots
        for (int i = 0; i < 10; i++)
        {
            // The spacer goes before every slot except the first, giving nine gaps for ten slots.
            if (i > 0)
                list.Add(new SizedBox(2));
            // Hotkey codes are one-based, so slot 0 shows the binding for "hotbarslot1".
            list.Add(new HotbarSlot(_hotbarInv[i], _controller, GetHotkeyText($"hotbarslot{i + 1}"),
                isActive: _activeSlot == i));
        }

        // Backpack: gap then grid
        list.Add(new SizedBox(4));
        list.Add(new RepaintBoundary(
            new BackpackGrid(_backpackInv, _controller, backpackActiveIdx)));

        return list;
    }

    private string GetHotkeyText(string hotkeyCode)
    {
        HotKey? hk = Widget.Capi.Input.GetHotKeyByCode(hotkeyCode);
        // Returns an empty string when the code is unknown or has no current mapping, so the slot
        // shows no key label.
        return hk?.CurrentMapping?.ToString() ?? "";
    }

    public override void Dispose()
    {
        // Handlers are detached before the helpers are disposed, so no event reaches a disposed
        // controller or sound manager.
        Widget.Capi.Event.AfterActiveSlotChanged -= OnActiveSlotChanged;
        _hotbarInv.SlotModified -= OnHotbarSlotModified;
        _heldItemHideController.Dispose();
        _heldItemSource.Dispose();
        _toolMode.Dispose();
        _soundManager.Dispose();
        _controller.Dispose();
        base.Dispose();
    }
}
