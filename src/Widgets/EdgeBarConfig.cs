using System;
using Gui.Widgets.Framework;
using OpenTK.Mathematics;

namespace HudUI.Widgets;

/// <summary>
/// Configuration for a directional status bar tracking a player attribute.
/// </summary>
/// <param name="Color">Base bar color.</param>
/// <param name="ValueSource">The attribute value notifier (0.0 to 1.0).</param>
/// <param name="Width">Width of the bar in pixels.</param>
/// <param name="Height">Height of the bar in pixels.</param>
/// <param name="CornerRadius">Corner radius for rounding.</param>
/// <param name="FlashThreshold">Value below which the bar starts pulsing.</param>
/// <param name="TooltipBuilder">Optional builder for the hover tooltip. Receives the current value and frame time.</param>
/// <param name="IconDomain">Gui asset domain for the bar icon (null hides the icon).</param>
/// <param name="IconPath">Gui asset path for the bar icon.</param>
/// <param name="DisplayValueSource">Optional notifier whose value is shown as a numeric readout under the bar.</param>
/// <param name="DisplayValueWidth">Pixel width of the numeric readout's text container.</param>
public record EdgeBarConfig(
    Vector4 Color,
    ValueNotifier<float> ValueSource,
    float Width = 16f,
    float Height = 55f,
    float CornerRadius = 2f,
    float FlashThreshold = 0.2f,
    Func<float, float, Widget>? TooltipBuilder = null,
    string? IconDomain = null,
    string? IconPath = null,
    ValueNotifier<float>? DisplayValueSource = null,
    float DisplayValueWidth = 20f);
