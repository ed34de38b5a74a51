/*
 * Stand-in for the HydrateOrDiedrate mod's thirst HUD: a HUD dialog the client loads when the mod
 * is enabled.
 */
using Vintagestory.API.Client;

namespace HydrateOrDiedrate.HUD;

public class HudElementThirstBar(ICoreClientAPI capi) : GuiDialog(capi)
{
    public override EnumDialogType DialogType => EnumDialogType.HUD;
}
