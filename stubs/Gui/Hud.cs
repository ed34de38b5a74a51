/*
 * Stand-in for the Gui framework's HUD helpers (Gui.Hud): removing loaded vanilla dialogs.
 */
using Vintagestory.API.Client;

namespace Gui.Hud;

public static class VanillaDialogCleanup
{
    /// <summary>Closes, unloads and disposes each loaded dialog that matches.</summary>
    public static void RemoveDialog(ICoreClientAPI capi, Func<GuiDialog, bool> predicate)
    {
        foreach (GuiDialog dialog in capi.Gui.LoadedGuis.Where(predicate).ToList())
        {
            dialog.TryClose();
            capi.Gui.LoadedGuis.Remove(dialog);
            dialog.Dispose();
        }
    }
}
