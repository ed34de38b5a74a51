/*
 * Stand-in for the game's items, blocks, slots, inventories and interaction descriptions
 * (Vintagestory.API.Common). The host sets what a collectible or block shows; putting a stack into
 * a slot raises its inventory's SlotModified.
 */
using Vintagestory.API.Client;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common;

public class CollectibleObject(int id, string name)
{
    public int Id { get; } = id;
    public string Name { get; set; } = name;
    public virtual EnumItemClass ItemClass => EnumItemClass.Item;
    public HeldSounds? HeldSounds { get; set; }
    public WorldInteraction[]? HeldInteractionHelp { get; set; }
    public SkillItem[]? ToolModes { get; set; }
    public int ToolMode { get; set; }

    public WorldInteraction[]? GetHeldInteractionHelp(ItemSlot slot) => HeldInteractionHelp;

    public SkillItem[]? GetToolModes(ItemSlot slot, IClientPlayer forPlayer, BlockSelection? blockSel) => ToolModes;

    public int GetToolMode(ItemSlot slot, IClientPlayer byPlayer, BlockSelection? blockSel) => ToolMode;
}

/// <summary>Block id 0 is air.</summary>
public class Block(int id, string name) : CollectibleObject(id, name)
{
    public int BlockId => Id;
    public override EnumItemClass ItemClass => EnumItemClass.Block;
    public float InteractionHelpYOffset { get; set; } = 0.9f;
    public string? PlacedName { get; set; }
    public string? PlacedInfo { get; set; }
    public WorldInteraction[]? PlacedInteractionHelp { get; set; }

    /// <summary>
    /// Fixed texts here; the game's blocks build the placed name from translations and the placed
    /// info from their behaviours.
    /// </summary>
    public string GetPlacedBlockName(IClientWorldAccessor world, BlockPos pos) => PlacedName ?? Name;

    public string GetPlacedBlockInfo(IClientWorldAccessor world, BlockPos pos, IClientPlayer forPlayer) => PlacedInfo ?? "";

    public WorldInteraction[]? GetPlacedBlockInteractionHelp(IClientWorldAccessor world, BlockSelection selection, IClientPlayer forPlayer) =>
        PlacedInteractionHelp;
}

public class SkillItem
{
    public LoadedTexture? Texture { get; set; }
}

public class ItemStack(CollectibleObject collectible, int stackSize = 1)
{
    public CollectibleObject Collectible { get; } = collectible;
    public int Id => Collectible.Id;
    public EnumItemClass Class => Collectible.ItemClass;
    public int StackSize { get; set; } = stackSize;

    /// <summary>
    /// The collectible's Name as set; the game asks the collectible for its translated held-item
    /// name, which can depend on the stack.
    /// </summary>
    public string GetName() => Collectible.Name;

    /// <summary>The same item or block; the stack size does not count, and stacks carry no attributes here.</summary>
    public bool Equals(IClientWorldAccessor world, ItemStack other, params string[] ignoredAttributes) =>
        other.Id == Id && other.Class == Class;
}

public class ItemSlot(InventoryBase inventory, int slotId)
{
    private ItemStack? _itemstack;

    public int SlotId { get; } = slotId;

    public ItemStack? Itemstack
    {
        get => _itemstack;
        // Every assignment raises the inventory's SlotModified here; in the game, setting the
        // stack alone raises nothing, and code calls MarkDirty on the slot to announce the change.
        set
        {
            _itemstack = value;
            inventory.OnSlotModified(SlotId);
        }
    }

    public bool Empty => _itemstack is null;

    public string? GetStackName() => _itemstack?.GetName();
}

public interface IInventory
{
    ItemSlot? this[int slotId] { get; }
    int Count { get; }
    event Action<int>? SlotModified;
    void Open(IClientPlayer player);
}

/// <summary>A fixed number of slots; an index out of range gives null.</summary>
public class InventoryBase : IInventory
{
    private readonly ItemSlot[] _slots;

    public InventoryBase(int count)
    {
        _slots = Enumerable.Range(0, count).Select(i => new ItemSlot(this, i)).ToArray();
    }

    public bool IsOpened { get; private set; }
    public int Count => _slots.Length;
    public ItemSlot? this[int slotId] => slotId >= 0 && slotId < Count ? _slots[slotId] : null;
    public event Action<int>? SlotModified;

    public void Open(IClientPlayer player) => IsOpened = true;

    internal void OnSlotModified(int slotId) => SlotModified?.Invoke(slotId);
}

public class WorldInteraction
{
    public string ActionLangCode = "";
    public string? HotKeyCode;
    public string[]? HotKeyCodes;
    public EnumMouseButton MouseButton = EnumMouseButton.None;
    public bool RequireFreeHand;
    public ItemStack[]? Itemstacks;
    public Func<WorldInteraction, BlockSelection?, EntitySelection?, ItemStack[]?>? GetMatchingStacks;
    public Func<WorldInteraction, BlockSelection?, EntitySelection?, bool>? ShouldApply;
}

public class BlockSelection(BlockPos position, BlockFacing face)
{
    public BlockPos Position { get; set; } = position;
    public BlockFacing Face { get; set; } = face;
    public int SelectionBoxIndex { get; set; }
    public bool DidOffset { get; set; }
}

public class EntitySelection(Entities.Entity? entity)
{
    public Entities.Entity? Entity { get; set; } = entity;
    public int SelectionBoxIndex { get; set; }
}

/// <summary>The placed blocks; an unset position holds air (id 0). SetBlock raises BlockChanged.</summary>
public class BlockAccessor(ClientEventAPI events)
{
    private readonly Dictionary<BlockPos, Block> _blocks = new();

    public Block Air { get; } = new(0, "Air");

    public Block GetBlock(BlockPos pos) => _blocks.GetValueOrDefault(pos) ?? Air;

    public void SetBlock(Block block, BlockPos pos)
    {
        Block old = GetBlock(pos);
        _blocks[pos] = block;
        events.TriggerBlockChanged(pos, old);
    }
}
