/*
 * Job 7: the world interaction help panel (HudWorldInteractionHelp) shows rows for the targeted
 * block or entity at its projected position, hides out of range, for spectators and with a free
 * mouse, and only re-notifies on a new second; and InteractionResolver's rules.
 */
using Gui.Widgets.Basic;
using HudUI.Widgets;
using OpenTK.Mathematics;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Vintagestory.Client;
using Xunit;

namespace HudUI.Tests;

public class WorldHelpTests
{
    /// <summary>
    /// Pre-increment makes ShouldApply count every call while still returning true.
    /// </summary>
    private int _applied; // calls of the chest help's ShouldApply, i.e. resolves

    /// <summary>A chest with a "Pick up" (F) help at (0, 1, 5), targeted from the camera note's spot.</summary>
    private TestHud Start()
    {
        var hud = new TestHud();
        WorldInteraction pickUp = new() { ActionLangCode = "Pick up", HotKeyCode = "fliphandslots",
            ShouldApply = (_, _, _) => ++_applied > 0 };
        hud.Client.BlockAccessor.SetBlock(new Block(10, "Chest") { PlacedInteractionHelp = [pickUp] }, new BlockPos(0, 1, 5));
        (hud.Player.Entity.Pos.X, hud.Player.Entity.Pos.Y, hud.Player.Entity.Pos.Z) = (0.5, 0.2, 0.5);
        hud.Player.CurrentBlockSelection = new BlockSelection(new BlockPos(0, 1, 5), BlockFacing.NORTH);
        // Two frames let the panel resolve the chest before the tests read it.
        hud.Run(40);
        return hud;
    }

    private static string[] Texts(HudWorldInteractionHelp help) =>
        TestHud.Widgets(help).OfType<Text>().Select(t => t.Content).ToArray();

    [Fact]
    public void RowsForTargetAtItsPositionHiddenOutOfRangeForSpectatorOrFreeMouse()
    {
        using var hud = Start();
        var help = hud.Dialog<HudWorldInteractionHelp>();
        Assert.Single(TestHud.Widgets(help).OfType<WorldInteractionRow>());
        // The fliphandslots hotkey resolves to its key name F, shown before the action text.
        Assert.Equal(["F", "Pick up"], Texts(help));
        // The window sits at the projected anchor, here (960, 540).
        Assert.Equal(960, help.WindowPos.X, 0.01);
        Assert.Equal(540, help.WindowPos.Y, 0.01);

        var horse = new Entity(5, "Horse") { InteractionHelp = [new() { ActionLangCode = "Ride" }] };
        (horse.Pos.X, horse.Pos.Y, horse.Pos.Z) = (0.5, 0.9, 4);
        hud.Player.CurrentEntitySelection = new EntitySelection(horse);
        hud.Run(40);
        // Entity rows come before the block's rows.
        Assert.Equal(["Ride", "F", "Pick up"], Texts(help));

        hud.Player.CurrentEntitySelection = null;
        hud.Run(40);
        // The baseline count is taken after the horse is deselected, so the frames below come only
        // from the three hiding cases.
        int drawn = help.FramesDrawn;
        hud.Player.WorldData.CurrentGameMode = EnumGameMode.Spectator;
        hud.Run(40);
        hud.Player.WorldData.CurrentGameMode = EnumGameMode.Survival;
        hud.Client.MouseGrabbed = false;
        hud.Run(40);
        hud.Client.MouseGrabbed = true;
        (hud.Player.Entity.Pos.Y, hud.Player.Entity.Pos.Z) = (1.9, -3); // 8.5 from the anchor
        hud.Run(40);
        // Spectator mode, a free mouse and the distance above each leave the frame count
        // unchanged.
        Assert.Equal(drawn, help.FramesDrawn);
    }

    [Fact]
    public void UnchangedTargetNotifiesEachNewSecondWithoutResolving()
    {
        using var hud = Start();
        var source = TestHud.Widgets(hud.Dialog<HudWorldInteractionHelp>()).OfType<WorldInteractionHelp>().Single().Source;
        var list = source.Interactions;
        int applied = _applied, notified = 0;
        source.AddListener(() => notified++);
        // With the target unchanged, two seconds bring two notifications, one per new second. The
        // list is the same instance and ShouldApply was not called again, so nothing was resolved
        // again.
        hud.Run(2000);
        Assert.Equal(2, notified);
        Assert.Same(list, source.Interactions);
        Assert.Equal(applied, _applied);
    }

    [Fact]
    public void ResolverFiltersStacksAndResolvesHotkeys()
    {
        using var hud = new TestHud(playerReady: false);
        // The key code is unexplained; the expected result below shows it resolving as a
        // mouse-button hotkey with index 2.
        ScreenManager.hotkeyManager.RegisterHotKey("x", 242);
        ItemStack stone = new(new CollectibleObject(1, "Stone")), dirt = new(new CollectibleObject(2, "Dirt"));
        // Resolve appends to the list it is given, so "old" stays first.
        var list = new List<ResolvedInteraction> { new() { ActionText = "old" } };
        // "a" stays although its ShouldApply returns false, since it has stacks and
        // GetMatchingStacks returns dirt. "b" has stacks but none match, and "c" has no stacks and
        // a false ShouldApply, so both are dropped.
        InteractionResolver.Resolve(hud.Client.Api,
        [
            new() { ActionLangCode = "a", Itemstacks = [stone], GetMatchingStacks = (_, _, _) => [dirt],
                ShouldApply = (_, _, _) => false, HotKeyCode = "fliphandslots", MouseButton = EnumMouseButton.Middle },
            new() { ActionLangCode = "b", Itemstacks = [stone], GetMatchingStacks = (_, _, _) => [] },
            new() { ActionLangCode = "c", ShouldApply = (_, _, _) => false },
            new() { ActionLangCode = "d", ShouldApply = (_, _, _) => true, HotKeyCode = "hotbarslot1",
                HotKeyCodes = ["x", "unknown", "fliphandslots"], MouseButton = EnumMouseButton.Right },
        ], null, null, list);

        Assert.Equal(["old", "a", "d"], list.Select(r => r.ActionText));
        Assert.Equal([dirt], list[1].Stacks!);
        Assert.Equal([new ResolvedHotkey { KeyName = "F" }], list[1].Hotkeys);
        // "a" asks for the middle button but gets a null MouseButton, while "d" keeps Right.
        Assert.Equal([null, EnumMouseButton.Right], list.Skip(1).Select(r => r.MouseButton));
        // "d" uses HotKeyCodes instead of its HotKeyCode and skips "unknown"; "x" becomes mouse
        // index 2 and fliphandslots becomes F.
        Assert.Equal([new ResolvedHotkey { IsMouseButton = true, MouseButtonIndex = 2 }, new ResolvedHotkey { KeyName = "F" }],
            list[2].Hotkeys);
    }
}
