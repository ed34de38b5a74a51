/*
 * Job 13 (standalone bar windows), job 15 (ItemInfoOverlay) and the rules of EdgeBar, EdgeBarEntry
 * and BarTooltipContent: fill clamp and minimum, flash only strictly between 0 and the threshold,
 * the tooltip's colour bands.
 */
using Gui;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Painting;
using HudUI.Widgets;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Xunit;

namespace HudUI.Tests;

public class OverlayTests
{
    /// <summary>
    /// A minimal dialog that mounts whatever widget the delegate returns, using a default window
    /// config.
    /// </summary>
    private sealed class Host(ICoreClientAPI capi, Func<Widget> build) : GuiBase(capi)
    {
        protected override Widget Build() => build();

        protected override WindowConfig CreateWindowConfig() => new();
    }

    /// <summary>
    /// Opens a new host on every call and returns its widgets depth first; the host is never
    /// closed.
    /// </summary>
    private static List<Widget> Mount(TestHud hud, Widget widget)
    {
        var host = new Host(hud.Client.Api, () => widget);
        host.TryOpen();
        return TestHud.Widgets(host).ToList();
    }

    /// <summary>
    /// A white bar whose value notifier starts at the given value.
    /// </summary>
    private static EdgeBarConfig Config(float value) => new(new Vector4(1), new ValueNotifier<float>(value));

    [Fact]
    public void StandaloneBarOpensItsWindowAndRemoveBarClosesIt()
    {
        using var hud = new TestHud();
        EdgeBarController.Instance!.AddStandaloneBar("solo", Config(0.5f), hud.Client.Api);
        var bar = hud.Dialog<HudStandaloneBar>();
        Assert.Equal("solo", TestHud.Widgets(bar).OfType<EdgeBarWidget>().Single().Id);
        // The user cannot close the standalone window; only RemoveBar closes it, and it also
        // unregisters the id.
        Assert.False(bar.TryClose());
        EdgeBarController.Instance.RemoveBar("solo");
        Assert.False(bar.IsOpened());
        Assert.False(EdgeBarController.Instance.HasBar("solo"));
    }

    [Fact]
    public void ItemInfoOverlayShowsNewItemNameFor3500MsAndHidesOnEmptySlot()
    {
        using var hud = new TestHud();
        var inv = hud.Player.InventoryManager;
        var host = new Host(hud.Client.Api, () => new ItemInfoOverlay(hud.Client.Api));
        host.TryOpen();
        string? Shown() => TestHud.Widgets(host).OfType<Text>().SingleOrDefault()?.Content;
        inv.GetHotbarInventory()[1]!.Itemstack = new ItemStack(new CollectibleObject(1, "Axe"));
        inv.ActiveHotbarSlotNumber = 1;
        // The name still shows at 3480 ms and is gone by 3520 ms, consistent with a 3500 ms
        // lifetime checked in 20 ms steps.
        hud.Run(3480);
        Assert.Equal("Axe", Shown());
        hud.Run(40);
        Assert.Null(Shown());
        // Setting the same slot number again does not show the name again.
        inv.ActiveHotbarSlotNumber = 1;
        hud.Run(20);
        Assert.Null(Shown());

        inv.ActiveHotbarSlotNumber = 0;
        // Switching away and straight back with no frame between still counts as a switch, so the
        // name shows again.
        inv.ActiveHotbarSlotNumber = 1;
        hud.Run(20);
        Assert.Equal("Axe", Shown());
        inv.ActiveHotbarSlotNumber = 2;
        hud.Run(20);
        Assert.Null(Shown());
        // Putting an item into the active slot shows its name without a slot switch.
        inv.ActiveHotbarSlot!.Itemstack = new ItemStack(new CollectibleObject(2, "Saw"));
        hud.Run(20);
        Assert.Equal("Saw", Shown());
    }

    [Fact]
    public void EdgeBarClampsFillSkipsTinyFillAndFlashesOnlyBelowThreshold()
    {
        using var hud = new TestHud();
        // Counts the Container widgets of a mounted flashing bar with a flash threshold of 1.
        int Layers(float value) => Mount(hud, new EdgeBar(value, new Vector4(1), 1, 10, flashEnabled: true,
            flashPhase: MathF.PI / 2, flashThreshold: 1)).OfType<Container>().Count();
        // Values outside 0 to 1 are clamped to the nearest end.
        Assert.Equal([1f, 0f], new[] { 1.3f, -0.2f }.Select(v => new EdgeBar(v, default, 1, 1).Value));
        // 0.5 mounts one Container, 0.6 mounts four and a full bar three. A full bar equals the
        // threshold of 1, so it does not flash and has one layer fewer than 0.6.
        Assert.Equal([1, 4, 3], new[] { 0.5f, 0.6f, 1f }.Select(Layers));

        var host = new Host(hud.Client.Api, () => new Text(""));
        host.TryOpen();
        var config = Config(0.1f);
        var entry = new EdgeBarEntry("x", EdgeBarSide.Left, config);
        entry.Start(host);
        // Select is lazy, so each value is set and rendered only when Assert.Equal enumerates, in
        // order.
        var phases = new[] { 0.1f, 0.1f, 0f, 0.1f, 0.2f }.Select(v =>
        {
            config.ValueSource.Value = v;
            host.OnRenderGUI(0.5f);
            return entry.FlashPhase;
        });
        // Below the threshold the phase grows by 1.5 per 0.5 s frame (3 per second). A value of 0
        // resets it, 0.1 starts it again, and 0.2 is not below the default threshold, so it resets
        // it too.
        Assert.Equal([1.5f, 3f, 0f, 1.5f, 0f], phases);
        entry.Dispose();
    }

    [Fact]
    public void TooltipColoursCurrentValueInThreeBandsWithPointTwoLow()
    {
        using var hud = new TestHud();
        Vector4 green = new(0.55f, 0.92f, 0.55f, 1f), amber = new(1f, 0.82f, 0.35f, 1f), red = new(1f, 0.35f, 0.35f, 1f);
        (Vector4, string) Tip(float current, float max)
        {
            var texts = Mount(hud, new BarTooltipContent("Health", current, max)).OfType<Text>().ToList();
            return (texts[1].Style.Color, texts[3].Content);
        }
        // 55% is green, 30% amber and 20% red. 25 of 20 is capped at 100% and stays green, and a
        // max of 0 shows 0% in red.
        Assert.Equal([(green, "55%"), (amber, "30%"), (red, "20%"), (green, "100%"), (red, "0%")],
            new[] { (11f, 20f), (6f, 20f), (4f, 20f), (25f, 20f), (5f, 0f) }.Select(c => Tip(c.Item1, c.Item2)));
    }
}
