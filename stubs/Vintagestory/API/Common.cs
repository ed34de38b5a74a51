/*
 * Stand-in for the game's Vintagestory.API.Common: the mod system base, enums, asset locations,
 * sound descriptions, the mod loader, attribute trees and the player animation manager, with the
 * members the mod and the host call.
 */
using Vintagestory.API.Client;

namespace Vintagestory.API.Common;

public abstract class ModSystem
{
    public virtual double ExecuteOrder() => 0.1;

    public virtual void StartClientSide(ICoreClientAPI api) { }

    public virtual void Dispose() { }
}

public enum EnumHandling { PassThrough, PreventDefault, PreventSubsequent }

public enum EnumGameMode { Guest, Survival, Creative, Spectator }

public enum EnumItemClass { Block, Item }

public enum EnumMouseButton { Left, Middle, Right, None }

public enum EnumSoundType { Sound, Music, Ambient }

public static class GlobalConstants
{
    public const string hotBarInvClassName = "hotbar";
    public const string backpackInvClassName = "backpack";
    public static readonly string[] IgnoredStackAttributes = ["temperature"];
}

public class ActiveSlotChangeEventArgs(int fromSlot, int toSlot)
{
    public int FromSlot { get; } = fromSlot;
    public int ToSlot { get; } = toSlot;
}

/// <summary>"domain:path"; two locations with the same domain and path are equal.</summary>
public class AssetLocation
{
    public AssetLocation(string domainAndPath)
    {
        int colon = domainAndPath.IndexOf(':');
        Domain = colon < 0 ? "game" : domainAndPath[..colon];
        Path = domainAndPath[(colon + 1)..];
    }

    public string Domain { get; set; }
    public string Path { get; set; }

    public AssetLocation Clone() => new(ToString());

    public AssetLocation WithPathAppendixOnce(string appendix)
    {
        if (!Path.EndsWith(appendix)) Path += appendix;
        return this;
    }

    public AssetLocation WithPathPrefixOnce(string prefix)
    {
        if (!Path.StartsWith(prefix)) Path = prefix + Path;
        return this;
    }

    public override string ToString() => $"{Domain}:{Path}";

    public override bool Equals(object? obj) => obj is AssetLocation other && other.ToString() == ToString();

    public override int GetHashCode() => ToString().GetHashCode();

    public static bool operator ==(AssetLocation? a, AssetLocation? b) => Equals(a, b);

    public static bool operator !=(AssetLocation? a, AssetLocation? b) => !Equals(a, b);
}

public record struct SoundAttributes(AssetLocation? Location);

public class HeldSounds
{
    public SoundAttributes Idle { get; set; }
    public SoundAttributes Equip { get; set; }
    public SoundAttributes Unequip { get; set; }
}

public class SoundParams
{
    public AssetLocation? Location { get; set; }
    public float Pitch { get; set; } = 1f;
    public bool RelativePosition { get; set; }
    public bool ShouldLoop { get; set; }
    public EnumSoundType SoundType { get; set; }
    public float Volume { get; set; } = 1f;
}

/// <summary>Knows which mod ids the host enabled.</summary>
public class ModLoader(IEnumerable<string> enabledModIds)
{
    private readonly HashSet<string> _enabled = [.. enabledModIds];

    public bool IsModEnabled(string modId) => _enabled.Contains(modId);
}

/// <summary>A tree of named values: numbers, flags and subtrees.</summary>
public class TreeAttribute
{
    private readonly Dictionary<string, object> _values = new();

    public TreeAttribute? GetTreeAttribute(string key) => _values.GetValueOrDefault(key) as TreeAttribute;

    public TreeAttribute GetOrAddTreeAttribute(string key)
    {
        if (GetTreeAttribute(key) is { } tree) return tree;
        TreeAttribute added = new();
        _values[key] = added;
        return added;
    }

    public float? TryGetFloat(string key) => _values.GetValueOrDefault(key) is float value ? value : null;

    public void SetFloat(string key, float value) => _values[key] = value;

    public double GetDouble(string key, double defaultValue = 0) =>
        _values.GetValueOrDefault(key) is double value ? value : defaultValue;

    public void SetDouble(string key, double value) => _values[key] = value;

    public bool GetBool(string key, bool defaultValue = false) =>
        _values.GetValueOrDefault(key) is bool value ? value : defaultValue;

    public void SetBool(string key, bool value) => _values[key] = value;
}

/// <summary>Records the slots it was told became active.</summary>
public class PlayerAnimationManager
{
    public List<ItemSlot?> ActiveSlotChanges { get; } = [];

    /// <summary>
    /// Only records the slot; the game's animation manager responds by starting and stopping the
    /// held item's animations.
    /// </summary>
    public void OnActiveSlotChanged(ItemSlot? slot) => ActiveSlotChanges.Add(slot);
}
