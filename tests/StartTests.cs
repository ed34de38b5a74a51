/*
 * Job 1: the start removes the vanilla HUD dialogs, the Harmony prefixes stop vanilla interaction
 * help drawing and block info composing, and Dispose undoes the patches.
 */
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.Client.NoObf;
using Xunit;

namespace HudUI.Tests;

public class StartTests
{
    [Fact]
    public void StartRemovesVanillaHudAndPatchesUntilDispose()
    {
        var hud = new TestHud();
        var loaded = hud.Client.Api.Gui.LoadedGuis;
        Assert.DoesNotContain(loaded, d => d is HudStatbar or HudHotbar or HudElementInteractionHelp);

        var help = new HudElementInteractionHelp(hud.Client.Api);
        var info = loaded.OfType<HudElementBlockAndEntityInfo>().Single();
        help.OnRenderGUI(0.02f);
        hud.Player.CurrentBlockSelection = new BlockSelection(new BlockPos(1, 2, 3), BlockFacing.UP);
        hud.Run(40);
        Assert.Equal(0, help.DrawCount);
        Assert.Equal(0, info.ComposeCount);

        hud.Dispose();
        help.OnRenderGUI(0.02f);
        hud.Player.CurrentBlockSelection = null;
        hud.Client.AdvanceTime(40);
        Assert.Equal(1, help.DrawCount);
        Assert.Equal(1, info.ComposeCount);
    }
}
