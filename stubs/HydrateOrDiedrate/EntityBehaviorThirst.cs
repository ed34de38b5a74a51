/*
 * Stand-in for the HydrateOrDiedrate mod's thirst behaviour: current and max thirst, kept in the
 * entity's watched "thirst" tree.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;

namespace HydrateOrDiedrate;

public class EntityBehaviorThirst(Entity entity) : EntityBehavior(entity)
{
    private TreeAttribute Tree => entity.WatchedAttributes.GetOrAddTreeAttribute("thirst");

    public float CurrentThirst
    {
        get => Tree.TryGetFloat("currentThirst") ?? 0f;
        set => Tree.SetFloat("currentThirst", value);
    }

    public float MaxThirst
    {
        get => Tree.TryGetFloat("maxThirst") ?? 0f;
        set => Tree.SetFloat("maxThirst", value);
    }
}
