/*
 * Stand-in for the Gui framework's painting widgets (Gui.Widgets.Painting): boxes, opacity, repaint
 * boundaries and shader masks, which hold their arguments and child; nothing is painted.
 */
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using OpenTK.Mathematics;
using SkiaSharp;

namespace Gui.Widgets.Painting;

public class BoxStyle
{
    public Vector4 Color { get; init; }
    public float BorderThickness { get; init; }
    public Vector4 BorderColor { get; init; }
    public Vector4 CornerRadius { get; init; }
    public EdgeInsets Padding { get; init; }
    public float? Width { get; init; }
    public float? Height { get; init; }
}

public class Container(BoxStyle? style = null, Widget? child = null, Key? key = null) : Widget(key)
{
    public BoxStyle Style { get; } = style ?? new();
    internal override IReadOnlyList<Widget> Children { get; } = One(child);
}

public class Opacity(float opacity, Widget child, Key? key = null) : Widget(key)
{
    public float Value { get; } = opacity;
    internal override IReadOnlyList<Widget> Children { get; } = [child];

    internal override string Describe() => Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
}

public class RepaintBoundary(Widget child, Key? key = null) : Widget(key)
{
    internal override IReadOnlyList<Widget> Children { get; } = [child];
}

public class ShaderMask(SKShader shader, Widget child, float offset = 0f, Key? key = null) : Widget(key)
{
    public SKShader Shader { get; } = shader;
    public float Offset { get; } = offset;
    internal override IReadOnlyList<Widget> Children { get; } = [child];
}
