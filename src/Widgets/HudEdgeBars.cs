/*
 * Hosts the edge bar panel, with the hotbar as its centre child, in a fixed HUD window at the
 * bottom centre of the frame. The panel follows EdgeBarController.Instance, so bars added or
 * removed later show up here.
 */
using Gui;
using Gui.Widgets.Framework;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Config;

namespace HudUI.Widgets;

public class HudEdgeBars(ICoreClientAPI capi) : GuiBase(capi)
{
    public override EnumDialogType DialogType => EnumDialogType.HUD;

    protected override WindowConfig CreateWindowConfig() => new WindowConfig
    {
        Draggable = false,
        Resizable = false,
    };

    protected override Widget Build() => new EdgeBarPanel(EdgeBarController.Instance!, new HotbarWidget(capi));

    /// <summary>
    /// Centred horizontally with its bottom edge on the frame's, in GUI pixels.
    /// </summary>
    protected override void OnShrinkWrapLayoutCompleted()
    {
        Vector2 size = RootElement?.RenderObject?.Size ?? default;
        WindowPos = new Vector2(
            (capi.Render.FrameWidth / RuntimeEnv.GUIScale - size.X) / 2,
            capi.Render.FrameHeight / RuntimeEnv.GUIScale - size.Y);
    }
}
