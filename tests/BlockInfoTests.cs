/*
 * Job 8: the block info panel (HudBlockInfo) shows the title and detail of the targeted block or
 * entity, reads offset selections one block back, re-reads on a block change and every 500 ms,
 * and empties once when nothing is in view.
 */
using Gui.Widgets.Basic;
using HudUI.Widgets;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Xunit;

namespace HudUI.Tests;

public class BlockInfoTests
{
    [Fact]
    public void PanelFollowsTargetChangesRefreshAndEmptiesOnce()
    {
        using var hud = new TestHud();
        var blocks = hud.Client.BlockAccessor;
        var player = hud.Player;
        var info = hud.Dialog<HudBlockInfo>();
        string[] Texts() => TestHud.Widgets(info).OfType<VtmlText>().Select(t => t.Content).ToArray();
        BlockPos pos = new(5, 10, 5);
        blocks.SetBlock(new Block(10, "chest") { PlacedName = "Chest", PlacedInfo = "Empty" }, pos);
        blocks.SetBlock(new Block(11, "Grass"), new BlockPos(5, 9, 5));

        player.CurrentBlockSelection = new BlockSelection(pos, BlockFacing.NORTH);
        hud.Run(40);
        Assert.Equal(["Chest", "Empty"], Texts());

        var barrel = new Block(12, "Barrel") { PlacedInfo = "Full" };
        blocks.SetBlock(barrel, pos);
        hud.Client.RenderFrame(0.02f); // no time passed
        Assert.Equal(["Barrel", "Full"], Texts());

        barrel.PlacedInfo = "Half";
        hud.Run(500);
        Assert.Equal(["Barrel", "Half"], Texts());

        player.CurrentBlockSelection = new BlockSelection(pos, BlockFacing.UP) { DidOffset = true }; // reads one below
        hud.Run(40);
        Assert.Equal(["Grass"], Texts());

        var source = TestHud.Widgets(info).OfType<BlockInfoWidget>().Single().Source;
        int notified = 0;
        source.AddListener(() => notified++);
        player.CurrentEntitySelection = new EntitySelection(new Entity(7, "Cow") { InfoText = "Hungry" });
        hud.Run(40);
        Assert.Equal(["Cow", "Hungry"], Texts());
        hud.Run(460); // across a re-read that finds the same text

        player.CurrentEntitySelection = null;
        player.CurrentBlockSelection = new BlockSelection(new BlockPos(0, 0, 0), BlockFacing.NORTH); // air
        hud.Run(40);
        player.CurrentBlockSelection = null;
        hud.Run(600);
        Assert.Equal(2, notified); // the cow, then the empty view once
        Assert.Empty(Texts());
    }
}
