/*
 * Stand-in for the Gui framework's layout widgets (Gui.Widgets.Layout). They hold their arguments
 * and children; there is no layout engine.
 */
using Gui.Core.Layout;
using Gui.Widgets.Framework;

namespace Gui.Widgets.Layout;

public enum MainAxisAlignment { Start, Center, End, SpaceBetween }

public enum CrossAxisAlignment { Start, Center, End, Stretch }

public record struct EdgeInsets(float Left, float Top, float Right, float Bottom)
{
    public static EdgeInsets All(float value) => new(value, value, value, value);

    public static EdgeInsets Symmetric(float vertical, float horizontal) => new(horizontal, vertical, horizontal, vertical);

    public static EdgeInsets Only(float left, float top, float right, float bottom) => new(left, top, right, bottom);
}

public record struct LayoutConstraints(float MinWidth, float MaxWidth);

public abstract class Flex(float spacing, MainAxisAlignment mainAxisAlignment, CrossAxisAlignment crossAxisAlignment,
    MainAxisSize mainAxisSize, IReadOnlyList<Widget>? children, Key? key) : Widget(key)
{
    public float Spacing { get; } = spacing;
    public MainAxisAlignment MainAxisAlignment { get; } = mainAxisAlignment;
    public CrossAxisAlignment CrossAxisAlignment { get; } = crossAxisAlignment;
    public MainAxisSize MainAxisSize { get; } = mainAxisSize;
    internal override IReadOnlyList<Widget> Children { get; } = children ?? [];
}

public class Row(float spacing = 0, MainAxisAlignment mainAxisAlignment = MainAxisAlignment.Start,
    CrossAxisAlignment crossAxisAlignment = CrossAxisAlignment.Center, MainAxisSize mainAxisSize = MainAxisSize.Max,
    IReadOnlyList<Widget>? children = null, Key? key = null)
    : Flex(spacing, mainAxisAlignment, crossAxisAlignment, mainAxisSize, children, key);

public class Column(float spacing = 0, MainAxisAlignment mainAxisAlignment = MainAxisAlignment.Start,
    CrossAxisAlignment crossAxisAlignment = CrossAxisAlignment.Center, MainAxisSize mainAxisSize = MainAxisSize.Max,
    IReadOnlyList<Widget>? children = null, Key? key = null)
    : Flex(spacing, mainAxisAlignment, crossAxisAlignment, mainAxisSize, children, key);

public class Stack(IReadOnlyList<Widget> children, Key? key = null) : Widget(key)
{
    internal override IReadOnlyList<Widget> Children { get; } = children;
}

public class Positioned(float? left = null, float? top = null, float? right = null, float? bottom = null,
    float? width = null, float? height = null, Widget? child = null, Key? key = null) : Widget(key)
{
    public float? Left { get; } = left;
    public float? Top { get; } = top;
    public float? Right { get; } = right;
    public float? Bottom { get; } = bottom;
    public float? Width { get; } = width;
    public float? Height { get; } = height;
    internal override IReadOnlyList<Widget> Children { get; } = One(child);
}

public class Padding(EdgeInsets padding, Widget child, Key? key = null) : Widget(key)
{
    public EdgeInsets Insets { get; } = padding;
    internal override IReadOnlyList<Widget> Children { get; } = [child];
}

public class SizedBox(float? width = null, float? height = null, Widget? child = null, Key? key = null) : Widget(key)
{
    public float? Width { get; } = width;
    public float? Height { get; } = height;
    internal override IReadOnlyList<Widget> Children { get; } = One(child);
}

public class ConstrainedBox(LayoutConstraints constraints, Widget child, Key? key = null) : Widget(key)
{
    public LayoutConstraints Constraints { get; } = constraints;
    internal override IReadOnlyList<Widget> Children { get; } = [child];
}
