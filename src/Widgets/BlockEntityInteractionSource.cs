/*
 * Tracks what the player is looking at and keeps a list of resolved interaction hints for that
 * target, plus a world point to anchor them. A 15 ms tick reads the player's selection, with an
 * entity taking precedence over a block, and compares it with the last seen target so that
 * resolution only runs when the target changes. The BlockChanged event re-resolves when the
 * selected block is altered in place. Listeners are notified after every resolve, when the target
 * is cleared, and once a second while the target stays the same, so they can rotate the hints they
 * show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gui.Widgets.Framework;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace HudUI.Widgets;

internal sealed class BlockEntityInteractionSource : ChangeNotifier
{
    private readonly ICoreClientAPI _capi;
    private readonly long _tickId;

    // Current target (kept outside the widget so it can be screen-projected each frame
    // without triggering rebuilds)

    // World position for a block target (block center plus help offset)
    private Vec3d? _worldPos;   
    
    // Used for the block's interaction help height offset
    private Block? _currentBlock;    
    
    // Used for entity floating position
    private Entity? _currentEntity;   
    
    // Optional custom help position provided by the entity
    private ICustomInteractionHelpPositioning? _helpPositioning;    
    
    // Last seen target identity (to avoid re-resolving every tick)
    private BlockPos? _lastBlockPos;
    /// <summary>
    /// Together with _lastBlockPos, this selection box index identifies the last block target.
    /// </summary>
    private int _lastBlockSelectionIndex;
    /// <summary>
    /// Holds 0 whenever the last target was a block or nothing, so the next entity is always seen
    /// as new.
    /// </summary>
    private long _lastEntityId;
    private int _lastEntitySelectionBoxIndex;
    /// <summary>
    /// Last value of CycleIndex(). A change in it alone triggers a notification but does not
    /// trigger a resolve.
    /// </summary>
    private int _lastCycleIndex;

    // Resolved results for the current target
    private List<ResolvedInteraction> _interactions = [];

    public BlockEntityInteractionSource(ICoreClientAPI capi)
    {
        _capi = capi;
        _tickId = capi.Event.RegisterGameTickListener(OnTick, 15);
        capi.Event.BlockChanged += OnBlockChanged;
    }

    /// <summary>
    /// Each resolve swaps in a new list and never edits the old one, so a list a caller already
    /// holds stays unchanged.
    /// </summary>
    public IReadOnlyList<ResolvedInteraction> Interactions => _interactions;

    /// <summary>
    /// World position of the current target: the center of the selected block, or the top center
    /// of the selected entity's selection box.
    /// </summary>
    public Vec3d? GetCurrentWorldPos()
    {
        // An entity is checked first. The position is recomputed on every call so the anchor
        // follows a moving entity, while a block target uses the position cached at resolve time.
        if (_currentEntity != null)
        {
            if (_helpPositioning != null)
            {
                Vec3d? helpPos = _helpPositioning.GetInteractionHelpPosition();
                if (helpPos != null) return helpPos;
            }
            return EntityTopPos(_currentEntity);
        }
        return _worldPos;
    }

    private void OnTick(float dt)
    {
        IClientPlayer? player = _capi.World?.Player;
        if (player == null) return;

        EntitySelection? entitySel = player.CurrentEntitySelection;
        // With no entity selected, the entity fields are cleared so GetCurrentWorldPos falls back
        // to the cached block position.
        if (entitySel == null)
        {
            _currentEntity = null;
            _helpPositioning = null;
            BlockSelection? blockSel = player.CurrentBlockSelection;
            if (blockSel != null) BlockInView(player, blockSel);
            else NothingInView();
            return;
        }
        // The block selection is passed along too, so block hints are added after the entity's own
        // hints.
        EntityInView(player, entitySel, player.CurrentBlockSelection);
    }

    private void BlockInView(IClientPlayer player, BlockSelection blockSel)
    {
        int cycleIdx = CycleIndex();
        bool changed = !blockSel.Position.Equals(_lastBlockPos) ||
                       blockSel.SelectionBoxIndex != _lastBlockSelectionIndex;
        bool cycleChanged = cycleIdx != _lastCycleIndex;
        if (!changed && !cycleChanged) return;

        _lastCycleIndex = cycleIdx;
        // Only the second changed, for example ElapsedMilliseconds going from 4999 to 5000 moves
        // the cycle from 4 to 5. Listeners are notified to rotate the display, but the interaction
        // list is kept as it is.
        if (!changed) { NotifyListeners(); return; }

        // A copy is stored so that later changes to the selection's position object cannot alter
        // the saved identity.
        _lastBlockPos = blockSel.Position.Copy();
        _lastBlockSelectionIndex = blockSel.SelectionBoxIndex;
        _lastEntityId = 0;
        Resolve(player, blockSel, null);
    }

    private void EntityInView(IClientPlayer player, EntitySelection entitySel, BlockSelection? blockSel)
    {
        int cycleIdx = CycleIndex();
        // A selection with no entity counts as id 0.
        long entityId = entitySel.Entity?.EntityId ?? 0;
        int boxIndex = entitySel.SelectionBoxIndex;
        bool changed = entityId != _lastEntityId || boxIndex != _lastEntitySelectionBoxIndex;
        bool cycleChanged = cycleIdx != _lastCycleIndex;
        if (!changed && !cycleChanged) return;

        _lastCycleIndex = cycleIdx;
        if (!changed) { NotifyListeners(); return; }

        _lastEntityId = entityId;
        _lastEntitySelectionBoxIndex = boxIndex;
        _lastBlockPos = null;
        _currentEntity = entitySel.Entity;
        // The positioning interface is looked up once for each new target instead of on every
        // frame.
        _helpPositioning = _currentEntity?.GetInterface<ICustomInteractionHelpPositioning>();
        Resolve(player, blockSel, entitySel);
    }

    private void NothingInView()
    {
        // Returning early here stops a notification on every tick while nothing is in view.
        if (_worldPos == null && _interactions.Count == 0) return;
        
        _currentBlock = null;
        _lastBlockPos = null;
        _lastEntityId = 0;
        _worldPos = null;
        _interactions = [];
        NotifyListeners();
    }

    private void OnBlockChanged(BlockPos pos, Block? oldBlock)
    {
        IClientPlayer? player = _capi.World?.Player;
        if (player?.CurrentBlockSelection == null) return;
        if (!pos.Equals(player.CurrentBlockSelection.Position)) return;
        // The current entity selection is passed too, so an entity target keeps its hints when the
        // block under it changes.
        Resolve(player, player.CurrentBlockSelection, player.CurrentEntitySelection);
    }

    private void Resolve(IClientPlayer player,  BlockSelection? blockSel, EntitySelection? entitySel)
    {
        var all = new List<ResolvedInteraction>();
        
        // Aggregate interactions from entity and block sources
        if (entitySel != null)
        {
            WorldInteraction[]? entityHelp =
                entitySel.Entity?.GetInteractionHelp(_capi.World, entitySel, player);
            if (entityHelp != null) InteractionResolver.Resolve(_capi, entityHelp, blockSel, entitySel, all);
        }
        
        if (blockSel != null)
        {
            // This has to be set before ComputeBlockPos, which reads the block's help Y offset.
            _currentBlock = _capi.World.BlockAccessor.GetBlock(blockSel.Position);
            WorldInteraction[]? blockHelp =
                _currentBlock?.GetPlacedBlockInteractionHelp(_capi.World, blockSel, player);
            if (blockHelp != null) InteractionResolver.Resolve(_capi, blockHelp, blockSel, entitySel, all);
        }

        // An entity target stores null here because GetCurrentWorldPos derives its position from
        // the entity itself.
        _worldPos = entitySel?.Entity != null ? null : ComputeBlockPos(blockSel);
        _interactions = all;
        NotifyListeners();
    }

    private Vec3d? ComputeBlockPos(BlockSelection? blockSel)
    {
        if (blockSel == null) return null;
        // For example, a block at (10, 64, -3) with an offset of 0.9 gives (10.5, 64.9, -2.5).
        return blockSel.Position.ToVec3d()
            .Add(0.5, _currentBlock?.InteractionHelpYOffset ?? 0f, 0.5);
    }

    /// <summary>
    /// Y2 places the point at the top of the selection box. On X and Z it adds how far the current
    /// box's far edge lies from the origin box's far edge.
    /// </summary>
    private static Vec3d EntityTopPos(Entity e)
        => e.Pos.XYZ.Add(
            e.SelectionBox.X2 - e.OriginSelectionBox.X2,
            e.SelectionBox.Y2,
            e.SelectionBox.Z2 - e.OriginSelectionBox.Z2);
    
    // Advances once per 1000 ms so interactions rotate at most once a second
    private int CycleIndex() => (int)((_capi.World?.ElapsedMilliseconds ?? 0) / 1000);

    public override void Dispose()
    {
        _capi.Event.UnregisterGameTickListener(_tickId);
        _capi.Event.BlockChanged -= OnBlockChanged;
        base.Dispose();
    }
}
