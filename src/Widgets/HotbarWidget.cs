/*
 * Stateful hotbar widget that carries the client API and leaves all building to HotbarWidgetState.
 */
using Gui.Widgets.Framework;
using Vintagestory.API.Client;

namespace HudUI.Widgets;

public class HotbarWidget : StatefulWidget
{
    public HotbarWidget(ICoreClientAPI capi)
        : base()
    {
        Capi = capi;
    }

    public ICoreClientAPI Capi { get; }

    public override State CreateState() => new HotbarWidgetState();
}
