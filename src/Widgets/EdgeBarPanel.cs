/*
 * Lays out the controller's embedded bars around an optional centre widget, with left bars first,
 * then the child, then right bars. The state subscribes to the controller and rebuilds the whole
 * sequence on every registry change. The axis follows HudUiConfig.Current.HorizontalEdgeBars,
 * which is read at build time.
 */
using System.Collections.Generic;
using System.Linq;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;

namespace HudUI.Widgets;

/// <summary>
/// Panel layout that displays status bars on their respective edges.
/// </summary>
public class EdgeBarPanel(
    EdgeBarController controller,
    Widget? child = null,
    float spacing = 6f,
    Key? key = null) : StatefulWidget(key)
{
    /// <summary>Widget rendered in the center of the panel.</summary>
    public Widget? Child { get; } = child;
    /// <summary>Gap between adjacent edge bars in pixels.</summary>
    public float Spacing { get; } = spacing;
    /// <summary>Controller whose bars will be displayed.</summary>
    public EdgeBarController Controller { get; } = controller;
    /// <inheritdoc />
    public override State CreateState() => new EdgeBarPanelState();
}

internal class EdgeBarPanelState : State<EdgeBarPanel>
{
    public override void InitState()
    {
        base.InitState();
        // The listener pairs with the RemoveListener in Dispose, so the controller holds no
        // reference to a disposed state.
        Widget.Controller.AddListener(OnControllerChanged);
    }

    /// <summary>
    /// The state changes nothing itself; the empty callback only forces Build to read
    /// Controller.Bars again.
    /// </summary>
    private void OnControllerChanged() => SetState(() => { });

    public override Widget Build(BuildContext context)
    {
        var bars = Widget.Controller.Bars;
        // Each bar is keyed by its id, so rebuilds can match a widget to its existing state and
        // keep its ticker and noise texture.
        List<Widget> leftBars = bars
            .Where(b => b.Side == EdgeBarSide.Left)
            .Select(b => (Widget)new EdgeBarWidget(b.Id, b.Config, new ValueKey<string>(b.Id)))
            .ToList();
        List<Widget> rightBars = bars
            .Where(b => b.Side == EdgeBarSide.Right)
            .Select(b => (Widget)new EdgeBarWidget(b.Id, b.Config, new ValueKey<string>(b.Id)))
            .ToList();
        List<Widget> main = [.. leftBars];
        if (Widget.Child is not null)
        {
            main.Add(Widget.Child);
        }
        main.AddRange(rightBars);
        // Horizontal bars are stacked in a Column, and vertical bars are placed side by side in a
        // Row that stretches them across the cross axis.
        return HudUiConfig.Current.HorizontalEdgeBars
            ? new Column(Widget.Spacing, crossAxisAlignment: CrossAxisAlignment.Center, children: main)
            : new Row(Widget.Spacing, crossAxisAlignment: CrossAxisAlignment.Stretch, children: main);
    }

    public override void Dispose()
    {
        Widget.Controller.RemoveListener(OnControllerChanged);
        base.Dispose();
    }
}
