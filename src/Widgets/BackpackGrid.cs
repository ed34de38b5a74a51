/*
 * Lays out the first four slots of a backpack inventory as a two-by-two grid of FlatItemSlot
 * widgets sharing one SlotController. The rows hold slots 0–1 and 2–3 with a gap of 2, and the
 * column aligns them to its end edge.
 */
using Gui;
using Gui.Rendering;
using Gui.Widgets;
using Gui.Widgets.Framework;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using OpenTK.Mathematics;
using Vintagestory.API.Common;

using static Gui.Rendering.SkiaExtensions;
using static Gui.Widgets.Layout.CrossAxisAlignment;

namespace HudUI.Widgets;

public class BackpackGrid(
    IInventory backpackInv,
    SlotController controller,
    int activeIndex = -1,
    float slotSize = 18,
    Key? key = null) : StatelessWidget(key)
{
    public IInventory BackpackInv { get; } = backpackInv;
    public SlotController Controller { get; } = controller;
    public int ActiveIndex { get; } = activeIndex;
    public float SlotSize { get; } = slotSize;

    public override Widget Build(BuildContext context)
    {
        // The scheme comes from the theme through HudUiConfig, so slot colors follow the active
        // theme.
        ColorScheme cs = HudUiConfig.Current.ResolveColorScheme(context);

        return new Column(
            2,
            mainAxisAlignment: MainAxisAlignment.Start,
            crossAxisAlignment: End,
            children:
            [
                new Row(2,
                    mainAxisAlignment: MainAxisAlignment.Start,
                    crossAxisAlignment: Start,
                    children:
                    [
                        BuildSlot(0, cs),
                        BuildSlot(1, cs)
                    ]
                ),

                new Row(2,
                    mainAxisAlignment: MainAxisAlignment.Start,
                    crossAxisAlignment: Start,
                    children:
                    [
                        BuildSlot(2, cs),
                        BuildSlot(3, cs)
                    ]
                )
            ]
        );
    }

    /// <summary>
    /// The slot matching ActiveIndex gets the primary color at 35% alpha and a border at 45%
    /// instead of 10%; the default of -1 matches no slot, so nothing is highlighted.
    /// </summary>
    private Widget BuildSlot(int index, ColorScheme cs)
    {
        bool isActive = index == ActiveIndex;
        Vector4 bg = isActive ? cs.Primary.WithAlpha(0.35f) : cs.Surface.WithAlpha(0.65f);
        Vector4 border = isActive ? cs.Border.WithAlpha(0.45f) : cs.Border.WithAlpha(0.1f);

        // Indexes the inventory directly, so the inventory needs at least four slots.
        var item = BackpackInv[index];
        var style = new ItemSlotStyle
        {
            BackgroundColor = bg,
            BorderColor = border,
            Size = SlotSize,
            Padding = EdgeInsets.All(2),
        };
        return new FlatItemSlot(item, Controller, style);
    }
}
