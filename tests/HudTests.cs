/*
 * Jobs 2-6 and 14 through HudModSystem on the stand-in client: the status bars fed from the
 * player's attributes, the oxygen bar, the bar tooltips, HydrateOrDiedrate, the block interaction
 * help hotkey and the hudui.json settings.
 */
using Gui;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using HudUI.Widgets;
using HydrateOrDiedrate;
using HydrateOrDiedrate.HUD;
using OpenTK.Mathematics;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.Client;
using Vintagestory.Client.NoObf;
using Xunit;

namespace HudUI.Tests;

public class HudTests
{
    /// <summary>
    /// Lists the element followed by all its descendants, depth first.
    /// </summary>
    private static IEnumerable<Element> All(Element e) => e.Children.SelectMany(All).Prepend(e);

    /// <summary>
    /// Asserts that the bar is registered on the expected side and returns its config, so later
    /// checks can read its live value sources.
    /// </summary>
    private static EdgeBarConfig Bar(string id, EdgeBarSide side)
    {
        Assert.True(EdgeBarController.Instance!.TryGetBar(id, out EdgeBarSide s, out EdgeBarConfig? config));
        Assert.Equal(side, s);
        return config!;
    }

    /// <summary>
    /// Writes one float into a tree of the player's watched attributes, creating the tree if it is
    /// missing.
    /// </summary>
    private static void Set(TestHud hud, string tree, string key, float value) =>
        hud.Player.Entity.WatchedAttributes.GetOrAddTreeAttribute(tree).SetFloat(key, value);

    [Fact]
    public void BarsSitOnTheirSidesAndFollowTheAttributes()
    {
        // Enabling hydrateordiedrate is what adds the thirst bar checked at the end of this block.
        using (var hud = new TestHud(hydrate: true))
        {
            Set(hud, "health", "currenthealth", 12);
            Set(hud, "health", "maxhealth", 15);
            hud.Run(40);
            var health = Bar("health", EdgeBarSide.Left);
            // 12 of 15 gives a fill of 0.8, while the displayed value stays the raw 12.
            Assert.Equal((0.8f, 12f), (health.ValueSource.Value, health.DisplayValueSource!.Value));
            Set(hud, "health", "currenthealth", 3);
            Set(hud, "health", "maxhealth", 0);
            hud.Run(40);
            // With a max of 0, the bar keeps its last values (0.8 and 12) instead of dividing by
            // zero.
            Assert.Equal((0.8f, 12f), (health.ValueSource.Value, health.DisplayValueSource!.Value));
            Set(hud, "health", "maxhealth", 15);
            Set(hud, "health", "currenthealth", 2);
            // At 2 of 15 (about 0.13), the health bar flashes within 200 ms and shows "2" beside
            // the heart icon.
            hud.Run(200);
            var shown = All(All(hud.Dialog<HudEdgeBars>().RootElement!).First(e => e.Widget is EdgeBarWidget { Id: "health" }))
                .Select(e => e.Widget).ToList();
            Assert.True(shown.OfType<EdgeBar>().Single().FlashPhase > 0);
            Assert.Contains(shown, w => w is Text { Content: "2" });
            Assert.Contains(shown, w => w is Icon { Path: "textures/hotbar/icons/heart.svg" });
            Bar("temporalStability", EdgeBarSide.Right);
            Bar("saturation", EdgeBarSide.Right);
            Bar("thirst", EdgeBarSide.Right);
        }
        // The first client is disposed before this one starts. Here world config switches
        // temporalStability off before the start, so that bar is never added.
        using var off = new TestHud(beforeStart: c => c.Config.SetBool("temporalStability", false));
        Assert.False(EdgeBarController.Instance!.HasBar("temporalStability"));
    }

    [Fact]
    public void OxygenBarShowsOnlyBelowFull()
    {
        using var hud = new TestHud();
        Set(hud, "oxygen", "maxoxygen", 10000);
        Set(hud, "oxygen", "currentoxygen", 3000);
        // 3000 of 10000 is below full, so the oxygen bar is added on the left, in front of health,
        // as the first entry of Bars.
        hud.Run(40);
        Bar("oxygen", EdgeBarSide.Left);
        Assert.Equal("oxygen", EdgeBarController.Instance!.Bars[0].Id);
        Set(hud, "oxygen", "currentoxygen", 10000);
        hud.Run(40);
        // Back at full, the oxygen bar is removed entirely instead of being shown full.
        Assert.False(EdgeBarController.Instance.HasBar("oxygen"));
    }

    [Fact]
    public void HealthTooltipShowsValuesAndColourBand()
    {
        using var hud = new TestHud();
        Set(hud, "health", "maxhealth", 20);
        // Sets the current health, runs two frames and returns the tooltip's texts in tree order:
        // label, current value, "/ max" and percent.
        Text[] Texts(float current)
        {
            Set(hud, "health", "currenthealth", current);
            hud.Run(40);
            var content = All(hud.Dialog<HudEdgeBars>().RootElement!).First(e => e.Widget is BarTooltipContent);
            return [.. All(content).Select(e => e.Widget).OfType<Text>()];
        }
        var texts = Texts(6);
        // 6 of 20 gives 30%, in the amber band; values are printed with one decimal.
        Assert.Equal(["Health", "6.0", "/ 20.0", "30%"], texts.Select(t => t.Content));
        Assert.Equal(new Vector4(1f, 0.82f, 0.35f, 1f), texts[1].Style.Color);
        texts = Texts(4);
        Assert.Equal(["Health", "4.0", "/ 20.0", "20%"], texts.Select(t => t.Content));
        // 4 of 20 gives 20%, which is already in the red band.
        Assert.Equal(new Vector4(1f, 0.35f, 0.35f, 1f), texts[1].Style.Color);
    }

    [Fact]
    public void HydrateThirstHudGoesWhenReadyAndThirstComesFromItsBehaviour()
    {
        // The player is not yet ready, so the mod's own thirst HUD is still loaded.
        using (var hud = new TestHud(hydrate: true, playerReady: false))
        {
            var loaded = hud.Client.Api.Gui.LoadedGuis;
            Assert.Contains(loaded, d => d is HudElementThirstBar);
            // Marking the player ready is the step that removes that HUD.
            hud.Client.MarkPlayerReady();
            Assert.DoesNotContain(loaded, d => d is HudElementThirstBar);
            hud.Player.Entity.AddBehavior(new EntityBehaviorThirst(hud.Player.Entity) { CurrentThirst = 750, MaxThirst = 1500 });
            hud.Run(40);
            var thirst = Bar("thirst", EdgeBarSide.Right);
            // 750 of 1500 gives a fill of 0.5; the displayed value is 7.5, one hundredth of the
            // raw thirst.
            Assert.Equal((0.5f, 7.5f), (thirst.ValueSource.Value, thirst.DisplayValueSource!.Value));
        }
        // Without hydrateordiedrate, no thirst bar is registered.
        using var off = new TestHud();
        Assert.False(EdgeBarController.Instance!.HasBar("thirst"));
    }

    [Fact]
    public void HelpHotkeyFlipsSettingAndWorldHelpFollows()
    {
        using var hud = new TestHud();
        var chest = new Block(10, "Chest") { PlacedInteractionHelp = [new WorldInteraction { ActionLangCode = "Open", MouseButton = EnumMouseButton.Right }] };
        hud.Client.BlockAccessor.SetBlock(chest, new BlockPos(0, 1, 5));
        hud.Player.CurrentBlockSelection = new BlockSelection(new BlockPos(0, 1, 5), BlockFacing.NORTH);
        var help = hud.Dialog<HudWorldInteractionHelp>();
        hud.Run(100);
        // A baseline count of frames, taken while the chest help is on screen.
        int drawn = help.FramesDrawn;
        Assert.True(drawn > 0);
        // The hotkey flips the static ClientSettings flag at once, and from then on the panel
        // draws no frames.
        ScreenManager.hotkeyManager.TriggerHotKey("blockinteractionhelp");
        Assert.False(ClientSettings.ShowBlockInteractionHelp);
        hud.Run(100);
        Assert.Equal(drawn, help.FramesDrawn);
        // A second press sets the flag back to true and drawing resumes.
        ScreenManager.hotkeyManager.TriggerHotKey("blockinteractionhelp");
        Assert.True(ClientSettings.ShowBlockInteractionHelp);
        hud.Run(100);
        Assert.True(help.FramesDrawn > drawn);
    }

    [Fact]
    public void ConfigLaysBarsFlatInAColumnWithTheOffhandGap()
    {
        // HorizontalEdgeBars stacks the bars in a column, with each bar laid out as a Row;
        // OffhandGap shows up as a 20-wide SizedBox inside the hotbar.
        using var hud = new TestHud(hudConfigJson: """{"HorizontalEdgeBars": true, "OffhandGap": 20}""");
        var root = hud.Dialog<HudEdgeBars>().RootElement!.Children.Single();
        Assert.IsType<Column>(root.Widget);
        var bars = root.Children.Where(e => e.Widget is EdgeBarWidget).ToList();
        // These are the three default bars: health, temporalStability and saturation.
        Assert.Equal(3, bars.Count);
        Assert.All(bars, b => Assert.IsType<Row>(All(b).First(e => e.Widget is Flex).Widget));
        var hotbar = root.Children.Single(e => e.Widget is HotbarWidget);
        Assert.Contains(All(hotbar), e => e.Widget is SizedBox { Width: 20 });
    }
}
