/*
 * Holds HUD settings in a static Current instance and resolves the color scheme from the active
 * theme for widgets such as BackpackGrid.
 */
using Gui.Widgets.Framework;

namespace HudUI;

public class HudUiConfig
{
    public static HudUiConfig Current { get; internal set; } = new();

    public bool HorizontalEdgeBars { get; set; }

    public float OffhandGap { get; set; } = 8;

    public ColorScheme ResolveColorScheme(BuildContext context) => Theme.Of(context).ColorScheme;
}
