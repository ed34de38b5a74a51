/*
 * Shows the title and detail text from a BlockInfoSource. The state subscribes to the source when
 * it initialises and rebuilds whenever the source notifies. It unsubscribes on dispose. Build
 * returns an empty SizedBox when there is no title, and otherwise a translucent rounded panel with
 * the title, followed by the detail text only if that text is non-empty.
 */
using System.Collections.Generic;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using OpenTK.Mathematics;

namespace HudUI.Widgets;

internal class BlockInfoWidget : StatefulWidget
{
    public BlockInfoWidget(BlockInfoSource source, Key? key = null) : base(key)
    {
        Source = source;
    }

    public BlockInfoSource Source { get; }

    public override State CreateState() => new BlockInfoWidgetState();
}

internal class BlockInfoWidgetState : State<BlockInfoWidget>
{
    public override void InitState()
    {
        base.InitState();
        Widget.Source.AddListener(OnChanged);
    }

    private void OnChanged()
    {
        // The empty update only requests a rebuild. Build reads the current values straight from
        // the source.
        SetState(static () => { });
    }

    public override Widget Build(BuildContext context)
    {
        BlockInfoSource src = Widget.Source;
        // With nothing to show, an empty box is returned so the panel takes up no space.
        if (!src.HasContent) return new SizedBox();

        var scheme = HudUiConfig.Current.ResolveColorScheme(context);

        var lines = new List<Widget>();

        lines.Add(new VtmlText(src.Title, new TextStyle { FontSize = 17, Color = scheme.OnSurface }));

        if (src.Detail.Length > 0)
        {
            lines.Add(new VtmlText(src.Detail, new TextStyle { FontSize = 13, Color = scheme.OnSurfaceVariant }));
        }

        return new Container(
            style: new BoxStyle {
                Color = scheme.Surface.WithAlpha(0.65f), BorderThickness = 1,
                BorderColor = scheme.Border.WithAlpha(0.23f), CornerRadius = new Vector4(4),
                Padding = EdgeInsets.Symmetric(8, 12)},
            child: new Column(4, children: lines));
    }

    public override void Dispose()
    {
        Widget.Source.RemoveListener(OnChanged);
        base.Dispose();
    }
}
