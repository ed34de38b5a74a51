/*
 * Hosts the block info panel in a fixed HUD window at the top centre of the frame. The window owns
 * the BlockInfoSource that feeds the panel and disposes it with itself. It never takes input.
 */
using Gui;
using Gui.Widgets.Framework;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Config;

namespace HudUI.Widgets;

public class HudBlockInfo(ICoreClientAPI capi) : GuiBase(capi)
{
    private readonly BlockInfoSource _source = new(capi);

    public override EnumDialogType DialogType => EnumDialogType.HUD;

    public override bool ShouldReceiveKeyboardEvents() => false;
    public override bool ShouldReceiveMouseEvents() => false;

    protected override WindowConfig CreateWindowConfig() => new WindowConfig
    {
        Draggable = false,
        Resizable = false,
    };

    protected override Widget Build() => new BlockInfoWidget(_source);

    protected override void OnShrinkWrapLayoutCompleted()
    {
        Vector2 size = RootElement?.RenderObject?.Size ?? default;
        WindowPos = new Vector2((capi.Render.FrameWidth / RuntimeEnv.GUIScale - size.X) / 2, 0);
    }

    public override void Dispose()
    {
        _source.Dispose();
        base.Dispose();
    }
}
