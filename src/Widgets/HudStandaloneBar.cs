/*
 * Hosts a single EdgeBarWidget, built from its id and config, in its own fixed HUD window. The
 * window receives mouse events and cannot be closed because TryClose always returns false.
 */
using Gui;
using Gui.Widgets.Framework;
using Vintagestory.API.Client;

namespace HudUI.Widgets;

public class HudStandaloneBar : GuiBase
{
    private readonly EdgeBarConfig _config;
    private readonly string        _id;

    public HudStandaloneBar(ICoreClientAPI capi, string id, EdgeBarConfig config) : base(capi)
    {
        _id     = id;
        _config = config;
    }

    public override EnumDialogType DialogType => EnumDialogType.HUD;

    public override bool ShouldReceiveMouseEvents() => true;

    protected override WindowConfig CreateWindowConfig() => new WindowConfig
    {
        Draggable = false,
        Resizable = false,
    };

    protected override Widget Build() => new EdgeBarWidget(_id, _config);

    public override bool TryClose() => false;
}
