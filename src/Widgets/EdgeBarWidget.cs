/*
 * Draws one status bar with its optional icon, tooltip and numeric readout. The state bakes a
 * tiling turbulence texture once and creates an EdgeBarEntry whose ticker fires change
 * notifications. A ListenableBuilder rebuilds the bar from the entry's noise offset and flash
 * phase and from the config's current values. Dispose releases the entry first and then the Skia
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using Gui.Widgets.Overlay;
using SkiaSharp;
using Vintagestory.API.Common;

namespace HudUI.Widgets;

/// <summary>
/// Stateful widget that renders an <see cref="EdgeBar"/> and subscribes to its config's
/// value notifier so the bar repaints when the source changes.
/// </summary>
public class EdgeBarWidget(
    string id,
    EdgeBarConfig config,
    Key? key = null) : StatefulWidget(key)
{
    /// <summary>Unique bar identifier.</summary>
    public string Id { get; } = id;
    /// <summary>Visual and data configuration.</summary>
    public EdgeBarConfig Config { get; } = config;
    /// <inheritdoc />
    public override State CreateState() => new EdgeBarWidgetState();
}

internal class EdgeBarWidgetState : State<EdgeBarWidget>
{
    /// <summary>
    /// Holds the tickers for this bar, created in InitState and released in Dispose.
    /// </summary>
    private EdgeBarEntry? _entry;
    private SKImage? _noiseImage;
    private SKShader? _noiseShader;

    public override void InitState()
    {
        base.InitState();
        // The noise is baked once per state, stitched to its 64x256 tile, and then sampled as a
        // repeating shader. This lets the drifting offset scroll past the tile without a seam.
        _noiseImage = BakeNoise();
        _noiseShader = _noiseImage.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);
        // The side passed here is always Left; the layout side is decided by the panel, not by the
        // entry.
        _entry = new EdgeBarEntry(Widget.Id, EdgeBarSide.Left, Widget.Config);
        _entry.Start(Element.Owner.GetTickerProvider());
    }

    private static SKImage BakeNoise()
    {
        using SKSurface surface = SKSurface.Create(new SKImageInfo(64, 256, SKColorType.Rgba8888, SKAlphaType.Premul));
        using SKPaint paint = new();
        paint.Shader = SKShader.CreatePerlinNoiseTurbulence(0.015f, 0.03f, 4, 0f, new SKPointI(64, 256));
        surface.Canvas.DrawRect(SKRect.Create(64, 256), paint);
        return surface.Snapshot();
    }

    public override Widget Build(BuildContext context)
    {
        // Build runs only between InitState and Dispose, so the entry is set whenever it is read.
        EdgeBarEntry entry = _entry!;
        // The builder listens to the entry, which notifies on every tick and on every value
        // change, so this closure runs about once per frame.
        return new ListenableBuilder(entry, _ =>
        {
            float currentValue = entry.Config.ValueSource.Value;
            bool horizontal = HudUiConfig.Current.HorizontalEdgeBars;
            Widget bar = new EdgeBar(
                currentValue,
                entry.Config.Color,
                entry.Config.Height,
                entry.Config.Width,
                entry.Config.CornerRadius,
                _noiseShader!,
                entry.NoiseOffset,
                true,
                entry.FlashPhase,
                entry.Config.FlashThreshold,
                horizontal);
            if (entry.Config.TooltipBuilder is not null)
            {
                // The builder is handed a fixed 1 as the frame time, not the real elapsed time.
                bar = new Tooltip(bar, entry.Config.TooltipBuilder(currentValue, 1f)!, TimeSpan.Zero);
            }
            List<Widget> items = [bar];
            if (entry.Config.DisplayValueSource is { } displaySource)
            {
                float displayValue = displaySource.Value;
                items.Add(new SizedBox(
                    entry.Config.DisplayValueWidth,
                    null,
                    new Text(displayValue.ToString("0", CultureInfo.InvariantCulture), new TextStyle
                    {
                        FontSize = 12f,
                        Color = new OpenTK.Mathematics.Vector4(1f).WithAlpha(0.8f),
                        Align = TextAlignment.Center
                    })));
            }
            if (entry.Config.IconPath is not null)
            {
                // Index 0 puts the icon before the bar and readout. The icon is tinted with the
                // bar colour, and a missing domain falls back to "gui".
                items.Insert(0, new Icon(
                    entry.Config.IconDomain ?? "gui",
                    entry.Config.IconPath,
                    16f,
                    entry.Config.Color));
            }
            // The inner axis runs across the bar: vertical bars stack their icon, bar and value in
            // a Column, and horizontal bars line them up in a Row.
            return !horizontal
                ? new Column(6f, crossAxisAlignment: CrossAxisAlignment.Center, children: items)
                : new Row(6f, crossAxisAlignment: CrossAxisAlignment.Center, children: items);
        });
    }

    public override void Dispose()
    {
        // The entry goes first so its ticker stops before anything else is released. The shader is
        // then freed before the image it was created from.
        _entry?.Dispose();
        _entry = null;
        _noiseShader?.Dispose();
        _noiseShader = null;
        _noiseImage?.Dispose();
        _noiseImage = null;
        base.Dispose();
    }
}
