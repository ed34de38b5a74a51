/*
 * Job 12: EdgeBarController's AddBar with insertAt per side, duplicate ids refused, RemoveBar
 * notifying only on a change, TryGetBar, and the EdgeBarPanel of the HudEdgeBars dialog showing
 * left bars, its child, then right bars, and following each change.
 */
using Gui.Widgets.Framework;
using HudUI.Widgets;
using Xunit;
using static HudUI.Widgets.EdgeBarSide;

namespace HudUI.Tests;

public class EdgeBarControllerTests
{
    /// <summary>
    /// Each call builds a fresh config with the default colour and its own value notifier starting
    /// at 1, so no two bars share a value source.
    /// </summary>
    private static EdgeBarConfig Config() => new(default, new ValueNotifier<float>(1f));

    [Fact]
    public void AddBarInsertsPerSideRefusesDuplicatesAndRemoveNotifiesOnChange()
    {
        using var hud = new TestHud();
        EdgeBarController bars = new();
        int notified = 0;
        bars.AddListener(() => notified++);
        // Left ends up as a, c and Right as b; every add below notifies the controller's listeners
        // once.
        bars.AddBar("a", Left, Config());
        bars.AddBar("b", Right, Config());
        bars.AddBar("c", Left, Config());
        // The index counts within the side: Left is [a, c], so index 1 places "new" before c, both
        // on that side and in the combined Bars list.
        bars.AddBar("new", Left, Config(), 1);
        // Right holds only b, so index 1 equals its count and "past" goes after it, at the end of
        // the combined list.
        bars.AddBar("past", Right, Config(), 1);
        // A negative index appends, the same as giving no index.
        bars.AddBar("negative", Left, Config(), -1);
        Assert.Equal(["a", "b", "new", "c", "past", "negative"], bars.Bars.Select(b => b.Id));
        // Six adds, six notifications.
        Assert.Equal(6, notified);

        // Standalone bars share one id space with side bars, so each clash below throws
        // ArgumentException in either direction and notifies no one.
        bars.AddStandaloneBar("alone", Config(), hud.Client.Api);
        Assert.Throws<ArgumentException>(() => bars.AddBar("c", Right, Config()));
        Assert.Throws<ArgumentException>(() => bars.AddBar("alone", Left, Config()));
        Assert.Throws<ArgumentException>(() => bars.AddStandaloneBar("a", Config(), hud.Client.Api));
        Assert.True(bars.HasBar("alone"));
        // HasBar sees the standalone bar, but TryGetBar reports false for it, since it belongs to
        // no side.
        Assert.False(bars.TryGetBar("alone", out _, out _));
        Assert.True(bars.TryGetBar("b", out EdgeBarSide side, out _) && side == Right);
        Assert.Equal(6, notified);

        // Removing an unknown id is a no-op and does not notify.
        bars.RemoveBar("missing");
        Assert.Equal(6, notified);
        bars.RemoveBar("new");
        // Removing a standalone bar notifies as well, so the count goes from 6 to 8.
        bars.RemoveBar("alone");
        Assert.Equal(8, notified);
        Assert.False(bars.HasBar("alone") || bars.HasBar("new"));
    }

    [Fact]
    public void PanelShowsLeftBarsChildRightBarsAndFollowsChanges()
    {
        using var hud = new TestHud();
        var panel = hud.Dialog<HudEdgeBars>().RootElement!;
        // Reads the ids under the panel's single child: bars by id, the hotbar as "hotbar",
        // anything else by type name, so an unexpected widget shows up in the failure message.
        string[] Shown() => [.. panel.Children.Single().Children.Select(e => e.Widget switch
        {
            EdgeBarWidget bar => bar.Id,
            HotbarWidget => "hotbar",
            var other => other.GetType().Name,
        })];
        Assert.IsType<EdgeBarPanel>(panel.Widget);
        Assert.Equal(["health", "hotbar", "temporalStability", "saturation"], Shown());

        EdgeBarController.Instance!.AddBar("extra", Left, Config());
        EdgeBarController.Instance.RemoveBar("saturation");
        // One 20 ms step with a frame is enough for the panel to rebuild; "extra" joins the left
        // side after health.
        hud.Run(20);
        Assert.Equal(["health", "extra", "hotbar", "temporalStability"], Shown());
    }
}
