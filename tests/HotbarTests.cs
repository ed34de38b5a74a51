/*
 * Jobs 9-11: the hotbar in HudEdgeBars (active slot and backpack cell highlighted, the held name
 * popup and its fade, the animation manager told), the held interaction source, the hotbar sounds
 * and the tool mode indicator.
 */
using Gui.Widgets.Basic;
using Gui.Widgets.Painting;
using HudUI.Widgets;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Xunit;

namespace HudUI.Tests;

public class HotbarTests
{
    /// <summary>
    /// Shorthand for building an AssetLocation from a path.
    /// </summary>
    private static AssetLocation A(string path) => new(path);

    /// <summary>
    /// Slots 0 to 9 form the hotbar row; higher numbers reach the cells shown in the backpack grid.
    /// </summary>
    private static ItemSlot Slot(TestHud hud, int i) => hud.Player.InventoryManager.GetHotbarInventory()[i]!;

    [Fact]
    public void SwitchHighlightsNamesFadesAndTellsAnimManager()
    {
        using var hud = new TestHud();
        var dialog = hud.Dialog<HudEdgeBars>();
        var widgets = () => TestHud.Widgets(dialog).ToList();
        // Skip(1) drops the first HotbarSlot widget, so a list index equals the hotbar slot
        // number, as the checks against slots 0 and 3 show.
        var slotsActive = () => widgets().OfType<HotbarSlot>().Skip(1).Select(s => s.IsActive).ToList();
        Slot(hud, 3).Itemstack = new ItemStack(new CollectibleObject(1, "Axe"));
        // Slot 0 is active before any switch.
        Assert.True(slotsActive()[0]);

        hud.Player.InventoryManager.ActiveHotbarSlotNumber = 3;
        // After 2.5 s the name popup is still almost opaque (about 0.97); the next 2.54 s take it
        // to zero, so the whole fade falls inside that span.
        hud.Run(2500);
        Assert.Equal(3, slotsActive().IndexOf(true));
        Assert.Equal("Axe", widgets().OfType<VtmlText>().Single().Content);
        Assert.Equal(0.97f, widgets().OfType<Opacity>().Single().Value, 0.01f);
        // The animation manager receives exactly one active-slot change, carrying the slot 3
        // ItemSlot itself.
        Assert.Same(Slot(hud, 3), hud.Player.Entity.AnimManager.ActiveSlotChanges.Single());
        hud.Run(2540);
        Assert.Equal(0f, widgets().OfType<Opacity>().Single().Value);

        Slot(hud, 10).Itemstack = new ItemStack(new CollectibleObject(2, "Extra"));
        hud.Player.InventoryManager.ActiveHotbarSlotNumber = 13;
        hud.Run(20);
        // Active slot 13 is highlighted as grid index 2, and no slot in the row stays active.
        Assert.Equal(2, widgets().OfType<BackpackGrid>().Single().ActiveIndex);
        Assert.DoesNotContain(true, slotsActive());
        // Switching slots brings the popup back to full opacity.
        Assert.Equal(1f, widgets().OfType<Opacity>().Single().Value, 0.01f);
    }

    [Fact]
    public void HeldHelpIgnoresCountChangeAndClearsOnEmptySlot()
    {
        using var hud = new TestHud();
        var item = new CollectibleObject(1, "Axe") { HeldInteractionHelp = [new WorldInteraction { ActionLangCode = "chop" }] };
        var source = new HeldItemInteractionSource(hud.Client.Api);
        int notified = 0;
        source.AddListener(() => notified++);
        Slot(hud, 0).Itemstack = new ItemStack(item);
        // The source reads the slot right away, without a frame, and turns ActionLangCode into
        // ActionText.
        Assert.Equal("chop", source.Interactions.Single().ActionText);
        // The same item with a new count counts as no change, so the count stays at the one
        // notification from the first placement.
        Slot(hud, 0).Itemstack = new ItemStack(item, 5);
        Assert.Equal(1, notified);
        // Emptying the slot notifies once and clears the list.
        Slot(hud, 0).Itemstack = null;
        Assert.Equal(2, notified);
        Assert.Empty(source.Interactions);
        source.Dispose();
    }

    [Fact]
    public void SoundsPlayOneShotsAndKeepOneIdleLoopPerHandAndLocation()
    {
        using var hud = new TestHud();
        // Builds an item whose idle loop is named by the caller and whose equip and unequip sounds
        // carry its id.
        CollectibleObject Item(int id, string idle) => new(id, "i" + id)
        {
            HeldSounds = new HeldSounds { Idle = new(A(idle)), Equip = new(A("eq" + id)), Unequip = new(A("un" + id)) },
        };
        var loops = hud.Client.LoadedSounds;
        Slot(hud, 0).Itemstack = new ItemStack(Item(1, "hum"));
        Slot(hud, 1).Itemstack = new ItemStack(Item(2, "hum"));
        Slot(hud, 2).Itemstack = new ItemStack(Item(3, "buzz"));
        // Putting i1 into the active slot 0 played eq1; the switch to slot 1 plays un1, then eq2.
        // Slots 1 and 2 were filled while inactive, so they played nothing.
        hud.Player.InventoryManager.ActiveHotbarSlotNumber = 1;
        Assert.Equal([A("eq1"), A("un1"), A("eq2")], hud.Client.PlayedSounds.Select(s => s.Location));
        // i1 and i2 both use "hum", so a single loop remains and it plays; its location becomes
        // sounds/hum.ogg.
        Assert.True(loops.Single().IsPlaying);
        Assert.Equal(A("sounds/hum.ogg"), loops[0].Params.Location);

        hud.Player.InventoryManager.ActiveHotbarSlotNumber = 2;
        Assert.Equal([A("un2"), A("eq3")], hud.Client.PlayedSounds.Skip(3).Select(s => s.Location));
        // Leaving hum starts a fade-out rather than disposing the loop at once.
        Assert.True(loops[0] is { FadedOut: true, IsDisposed: false });
        hud.Run(1000);
        // After a second the faded loop is stopped and disposed, while buzz gets a loop of its
        // own.
        Assert.True(loops[0] is { FadedOut: true, IsDisposed: true, IsPlaying: false });
        Assert.True(loops[1] is { FadedOut: false, IsPlaying: true });

        // Slot 11 gets an item with the same buzz sound, yet a third loop starts, so loops are not
        // shared by sound location alone.
        Slot(hud, 11).Itemstack = new ItemStack(Item(4, "buzz"));
        Assert.Equal(3, loops.Count);
        Assert.True(loops[2].IsPlaying);

        // Away and back within the fade-out: the item keeps an idle loop.
        hud.Player.InventoryManager.ActiveHotbarSlotNumber = 1;
        hud.Player.InventoryManager.ActiveHotbarSlotNumber = 2;
        hud.Run(1000);
        Assert.True(loops[^1] is { IsPlaying: true, IsDisposed: false });
        Assert.Equal(A("sounds/buzz.ogg"), loops[^1].Params.Location);
    }

    [Fact]
    public void ToolModeTextureFollowsModeIndexAndClearsOutOfRange()
    {
        using var hud = new TestHud();
        var textures = new[] { new LoadedTexture("a"), new LoadedTexture("b") };
        var item = new CollectibleObject(1, "Chisel") { ToolModes = textures.Select(t => new SkillItem { Texture = t }).ToArray(), ToolMode = 1 };
        Slot(hud, 0).Itemstack = new ItemStack(item);
        using var indicator = new ToolModeIndicator(hud.Client.Api);
        // The indicator updates on the clock alone; no frame is rendered here.
        hud.Client.AdvanceTime(100);
        Assert.Same(textures[1], indicator.CurrentTexture);
        // Mode 2 is past the end of the two textures and -1 is below the start, so both clear the
        // texture; 0 picks the first.
        foreach (var (mode, expected) in new[] { (2, null), (0, textures[0]), (-1, null) })
        {
            item.ToolMode = mode;
            hud.Client.AdvanceTime(100);
            Assert.Same(expected, indicator.CurrentTexture);
        }
        item.ToolMode = 0;
        // With no tool modes, even the valid index 0 gives no texture.
        item.ToolModes = null;
        hud.Client.AdvanceTime(100);
        Assert.Null(indicator.CurrentTexture);
    }
}
