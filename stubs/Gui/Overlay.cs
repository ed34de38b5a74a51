/*
 * Stand-in for the Gui framework's overlay widgets (Gui.Widgets.Overlay): a tooltip mounts its
 * content beside its child, as when it is shown.
 */
using Gui.Widgets.Framework;

namespace Gui.Widgets.Overlay;

public class Tooltip(Widget child, Widget content, TimeSpan delay, Key? key = null) : Widget(key)
{
    public Widget Content { get; } = content;
    public TimeSpan Delay { get; } = delay;
    internal override IReadOnlyList<Widget> Children { get; } = [child, content];
}
