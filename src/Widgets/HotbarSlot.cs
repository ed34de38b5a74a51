/*
 * Renders one hotbar cell: a flat item slot tinted by whether it is active, with a small hotkey
 * label layered at its top-left corner. Colors come from the configured color scheme, which is
 * resolved from the build context on every build. The composed stack sits inside a repaint
 * boundary.
 */
using System.Collections.Generic;
using Gui.Rendering;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using Vintagestory.API.Common;

namespace HudUI.Widgets;

public class HotbarSlot : StatelessWidget
{
    public HotbarSlot(
        ItemSlot? slot = null,
        SlotController? controller = null,
        string hotkeyText = "",
        bool isActive = false,
        float size = 56f,
        Key? key = null)
        : base(key)
    {
        Slot = slot;
        Controller = controller;
        HotkeyText = hotkeyText;
        IsActive = isActive;
        Size = size;
    }

    public ItemSlot? Slot { get; }
    public SlotController? Controller { get; }
    public string HotkeyText { get; }
    public bool IsActive { get; }
    public float Size { get; }

    public override Widget Build(BuildContext context)
    {
        var cs = HudUiConfig.Current.ResolveColorScheme(context);

        // The active slot uses the primary color at 0.35 alpha and a border at 0.45. Inactive
        // slots use the surface color at 0.65 and a faint 0.10 border.
        var slotBg = IsActive ? cs.Primary.WithAlpha(0.35f) : cs.Surface.WithAlpha(0.65f);
        var slotBorder = IsActive ? cs.Border.WithAlpha(0.45f) : cs.Border.WithAlpha(0.10f);

        var overlays = new List<Widget>();

        // Hotkey number text (top-left)
        if (!string.IsNullOrEmpty(HotkeyText))
        {
            overlays.Add(new Positioned(
                top: 4,
                left: 4,
                child: new Text(HotkeyText, new Gui.Rendering.Text.TextStyle
                {
                    FontSize = 10,
                    Color = cs.OnSurface,
                })));
        }

        // Specialized flat item slot with controller
        var styleForHost = new ItemSlotStyle
        {
            BackgroundColor = slotBg,
            BorderColor = slotBorder,
            Size = Size,
        };

        // Slot and Controller are optional in the constructor but are forced non-null here, so
        // callers must supply both.
        var hostSlot = new FlatItemSlot(
            Slot!,
            Controller!,
            styleForHost);

        // The host slot goes at index 0 and the overlays are copied from index 1 onward. With
        // hotkey text, the array has length 2.
        var children = new Widget[1 + overlays.Count];
        children[0] = hostSlot;
        overlays.CopyTo(children, 1);

        return new RepaintBoundary(new Stack(children));
    }
}
