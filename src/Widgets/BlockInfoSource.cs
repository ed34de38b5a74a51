/*
 * Provides the title and detail text for the block or entity under the crosshair. A 15 ms tick
 * detects target changes, and a 500 ms tick re-reads the text of an unchanged target. The
 * BlockChanged event re-reads a block that is altered in place. Every update goes through Apply,
 * which notifies listeners only when the text actually differs.
 */
using Gui.Widgets.Framework;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace HudUI.Widgets;

internal sealed class BlockInfoSource : ChangeNotifier
{
    private readonly ICoreClientAPI _capi;
    private readonly long _tickId;
    private readonly long _refreshTickId;

    private BlockPos? _lastBlockPos;
    private int _lastBlockSelectionIndex;
    private int _lastFaceIndex;
    private long _lastEntityId;

    public string Title  { get; private set; } = "";
    public string Detail { get; private set; } = "";

    /// <summary>
    /// An empty Title means nothing is shown. NothingInView and OnRefreshTick both rely on this.
    /// </summary>
    public bool HasContent => Title.Length > 0;

    public BlockInfoSource(ICoreClientAPI capi)
    {
        _capi = capi;
        _tickId        = capi.Event.RegisterGameTickListener(OnTick, 15);
        _refreshTickId = capi.Event.RegisterGameTickListener(OnRefreshTick, 500);
        capi.Event.BlockChanged += OnBlockChanged;
    }

    private void OnTick(float dt)
    {
        IClientPlayer? player = _capi.World?.Player;
        if (player == null) return;

        EntitySelection? entitySel = player.CurrentEntitySelection;
        // An entity takes precedence over the block behind it.
        if (entitySel != null)
        {
            EntityInView(entitySel.Entity);
            return;
        }

        BlockSelection? blockSel = player.CurrentBlockSelection;
        if (blockSel != null) BlockInView(player, blockSel);
        else NothingInView();
    }

    // Re-acquire name + info at a fixed slow rate so state-dependent entities
    // (cows, animals) and blocks update their information while the player
    // keeps looking at them. Blocks are also covered by the BlockChanged event.
    private void OnRefreshTick(float dt)
    {
        IClientPlayer? player = _capi.World?.Player;
        // The refresh is skipped while the display is empty. A new target is picked up by OnTick
        // instead.
        if (player == null || !HasContent) return;

        EntitySelection? entitySel = player.CurrentEntitySelection;
        if (entitySel != null)
        {
            string name = entitySel.Entity?.GetName() ?? "";
            string info = entitySel.Entity?.GetInfoText() ?? "";
            Apply(name, info);
            return;
        }

        BlockSelection? blockSel = player.CurrentBlockSelection;
        if (blockSel != null) ResolveBlock(player, blockSel);
    }

    private void EntityInView(Entity? entity)
    {
        long id = entity?.EntityId ?? 0;
        // A selection with no entity gives id 0, which matches the reset value. Nothing is re-read
        // in that case, so the previous text stays.
        if (id == _lastEntityId) return;
        _lastEntityId = id;
        _lastBlockPos = null;

        string name = entity?.GetName() ?? "";
        string info = entity?.GetInfoText() ?? "";

        Apply(name, info);
    }

    private void BlockInView(IClientPlayer player, BlockSelection blockSel)
    {
        // The face is part of the identity because an offset selection steps back against the
        // face, so a different face can point at a different block.
        if (blockSel.Position.Equals(_lastBlockPos) &&
            blockSel.SelectionBoxIndex == _lastBlockSelectionIndex &&
            blockSel.Face.Index == _lastFaceIndex)
            return;

        _lastBlockPos = blockSel.Position.Copy();
        _lastBlockSelectionIndex = blockSel.SelectionBoxIndex;
        _lastFaceIndex = blockSel.Face.Index;
        _lastEntityId = 0;
        ResolveBlock(player, blockSel);
    }

    private void ResolveBlock(IClientPlayer player, BlockSelection blockSel)
    {
        Block      block;
        BlockPos   targetPos;

        // For an offset selection, the code steps once against the face normal to reach the block
        // actually looked at. For example, an upward face gives the reverse (0, -1, 0), so (5, 10,
        // 5) becomes (5, 9, 5).
        if (blockSel.DidOffset)
        {
            Vec3i rev = blockSel.Face.Opposite.Normali;
            targetPos = blockSel.Position.AddCopy(rev.X, rev.Y, rev.Z);
            block    = _capi.World.BlockAccessor.GetBlock(targetPos);
        }
        else
        {
            block     = _capi.World.BlockAccessor.GetBlock(blockSel.Position);
            targetPos = blockSel.Position;
        }

        // Block id 0 is treated as an empty view, which clears the display.
        if (block.BlockId == 0) { NothingInView(); return; }

        string title  = block.GetPlacedBlockName(_capi.World, targetPos) ?? "Unknown";
        string detail = block.GetPlacedBlockInfo(_capi.World, targetPos, player) ?? "";

        Apply(title, detail);
    }

    private void NothingInView()
    {
        // Nothing is notified when the display is already empty.
        if (!HasContent) return;
        _lastBlockPos = null;
        _lastEntityId = 0;
        Apply("", "");
    }

    /// <summary>Sets title/detail and notifies only when the values actually change (avoids rebuilds every tick).</summary>
    private void Apply(string title, string detail)
    {
        if (Title == title && Detail == detail) return;
        Title = title;
        Detail = detail;
        NotifyListeners();
    }

    private void OnBlockChanged(BlockPos pos, Block? oldBlock)
    {
        IClientPlayer? player = _capi.World?.Player;
        if (player?.CurrentBlockSelection == null) return;
        // The changed position is compared with the raw selection position and, for an offset
        // selection, with the target behind it that ResolveBlock reads.
        BlockSelection sel = player.CurrentBlockSelection;
        Vec3i rev = sel.Face.Opposite.Normali;
        if (!pos.Equals(sel.Position) && !(sel.DidOffset && pos.Equals(sel.Position.AddCopy(rev.X, rev.Y, rev.Z)))) return;
        ResolveBlock(player, sel);
    }

    public override void Dispose()
    {
        _capi.Event.UnregisterGameTickListener(_tickId);
        _capi.Event.UnregisterGameTickListener(_refreshTickId);
        _capi.Event.BlockChanged -= OnBlockChanged;
        base.Dispose();
    }
}
