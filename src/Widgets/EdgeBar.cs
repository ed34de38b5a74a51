/*
 * Draws a thin resource bar filled in proportion to a 0 to 1 value. It stacks a background, a
 * colour fill that can be masked by a noise shader, a border drawn over the fill, and a pulsing
 * tint used when the value is low. The fill grows from the bottom, or from the left when
 * horizontal. Height always gives the length along the fill axis, and BoxSize swaps the sides for
 * horizontal bars.
 */
using System;
using System.Collections.Generic;
using Gui.Rendering;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using OpenTK.Mathematics;
using SkiaSharp;

namespace HudUI.Widgets;

public class EdgeBar(
    float value,
    Vector4 color,
    float height,
    float width,
    float cornerRadius = 2,
    SKShader? noiseShader = null,
    float noiseOffset = 0f,
    bool flashEnabled = false,
    float flashPhase = 0,
    float flashThreshold = 0.2f,
    bool horizontal = false,
    Key? key = null)
    : StatelessWidget(key)
{
    /// <summary>
    /// Clamping keeps the fill inside the box. For example, 1.3 becomes 1 and -0.2 becomes 0.
    /// </summary>
    public float Value        { get; } = Math.Clamp(value, 0f, 1f);
    public Vector4 Color      { get; } = color;
    public float Height       { get; } = height;
    public float Width        { get; } = width;
    public float CornerRadius { get; } = cornerRadius;
    public SKShader? NoiseShader { get; } = noiseShader;

    public float NoiseOffset { get; } = noiseOffset;
    public bool FlashEnabled { get; } = flashEnabled;
    public float FlashPhase { get; } = flashPhase;
    public float FlashThreshold { get; } = flashThreshold;
    public bool Horizontal { get; } = horizontal;

    /// <summary>
    /// Height is the length along the fill direction, so a horizontal bar uses it as its width.
    /// </summary>
    private (float w, float h) BoxSize => Horizontal ? (Height, Width) : (Width, Height);

    private Positioned FillSlice(float fillLen, Widget child) =>
        Horizontal
            ? new Positioned(left: 0, top: 0, bottom: 0, width: fillLen, child: child)
            : new Positioned(left: 0, bottom: 0, right: 0, height: fillLen, child: child);

    public override Widget Build(BuildContext context)
    {
        // The fill length along either axis. For example, a bar of height 80 with a value of 0.25
        // fills 20.
        float fillLen = Height * Value;
        var r = new Vector4(CornerRadius);
        var scheme = HudUiConfig.Current.ResolveColorScheme(context);
        var barBg = scheme.Surface.WithAlpha(0.65f);
        var barBorder = scheme.Border;
        var (w, h) = BoxSize;

        var layers = new List<Widget>
        {
            new Positioned(left: 0, top: 0, right: 0, bottom: 0,
                child: new Container(style: new BoxStyle { Color = barBg, CornerRadius = r }))
        };

        // A fill of half a unit or less is not drawn. For example, a value of 0.004 on a bar of
        // height 100 gives 0.4.
        if (fillLen > 0.5f)
        {
            Widget fill = new Container(style: new BoxStyle { Color = Color, CornerRadius = r });
            if (NoiseShader != null)
                fill = new ShaderMask(shader: NoiseShader, child: fill, offset: NoiseOffset);
            layers.Add(FillSlice(fillLen, fill));
            // The border is sized to the fill slice and not to the whole bar, so it outlines only
            // the filled part.
            layers.Add(FillSlice(fillLen, new Container(style: new BoxStyle
            {
                CornerRadius = r,
                BorderThickness = 1f,
                BorderColor = barBorder,
            })));
        }

        // Red low-HP flash
        if (FlashEnabled && Value < FlashThreshold && Value > 0f && fillLen > 0.5f)
        {
            // The pulse ranges from 0 to 0.3 and is used as the tint's alpha. A phase of π/2 gives
            // 0.3, and a phase of -π/2 gives 0.
            var pulse = (MathF.Sin(FlashPhase) + 1f) * 0.15f;
            // Near-invisible pulses are skipped, so no layer is added at the bottom of the cycle.
            if (pulse > 0.01f)
            {
                var flashRgba = new Vector4(1f, 0.82f, 0.82f, pulse);
                layers.Add(FillSlice(fillLen, new Container(style: new BoxStyle
                {
                    Color = flashRgba,
                    CornerRadius = r
                })));
            }
        }

        return new SizedBox(width: w, height: h, child: new Stack(layers));
    }
}
