/*
 * Stand-in for the game's entities (Vintagestory.API.Common.Entities): id, name, info text,
 * interaction help, position, selection boxes, watched attributes and behaviours, and the player's
 * entity with its hand slots and animation manager.
 */
using Vintagestory.API.Client;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common.Entities;

public class EntityPos
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    /// <summary>Radians; 0 looks along +Z.</summary>
    public float Yaw { get; set; }
    /// <summary>Radians; positive looks up.</summary>
    public float Pitch { get; set; }

    public Vec3d XYZ => new(X, Y, Z);
}

public class Entity(long entityId, string name)
{
    private readonly List<EntityBehavior> _behaviors = [];

    public long EntityId { get; } = entityId;
    public string Name { get; set; } = name;
    public string InfoText { get; set; } = "";
    public WorldInteraction[]? InteractionHelp { get; set; }
    public EntityPos Pos { get; } = new();
    public Cuboidf SelectionBox { get; set; } = new(-0.5f, 0f, -0.5f, 0.5f, 1f, 0.5f);
    public Cuboidf OriginSelectionBox { get; set; } = new(-0.5f, 0f, -0.5f, 0.5f, 1f, 0.5f);
    public TreeAttribute WatchedAttributes { get; } = new();

    /// <summary>
    /// Name and InfoText come back exactly as set, while the game builds an entity's name from a
    /// translation of its type and its info text from its state and behaviours.
    /// </summary>
    public string GetName() => Name;

    public string GetInfoText() => InfoText;

    public WorldInteraction[]? GetInteractionHelp(IClientWorldAccessor world, EntitySelection es, IClientPlayer player) =>
        InteractionHelp;

    public T? GetInterface<T>() where T : class => this as T;

    public void AddBehavior(EntityBehavior behavior) => _behaviors.Add(behavior);

    public T? GetBehavior<T>() where T : EntityBehavior => _behaviors.OfType<T>().FirstOrDefault();
}

public abstract class EntityBehavior(Entity entity)
{
    protected Entity entity = entity;
}

public class EntityPlayer(long entityId, string name) : Entity(entityId, name)
{
    public float EyeHeight { get; set; } = 1.7f;
    public IClientPlayer Player { get; internal set; } = null!;
    public PlayerAnimationManager AnimManager { get; } = new();

    /// <summary>The offhand: hotbar slot 11.</summary>
    public ItemSlot LeftHandItemSlot => Player.InventoryManager.GetOwnInventory(GlobalConstants.hotBarInvClassName)[11]!;

    public ItemSlot RightHandItemSlot => Player.InventoryManager.ActiveHotbarSlot!;
}
