/*
 * Stand-in for the game's Vintagestory.API.MathTools: block and world positions, block faces and
 * selection boxes, with the members the mod and the host call.
 */
namespace Vintagestory.API.MathTools;

/// <summary>A block position; equal positions compare equal.</summary>
public record BlockPos(int X, int Y, int Z)
{
    public BlockPos Copy() => this with { };

    public BlockPos AddCopy(int dx, int dy, int dz) => new(X + dx, Y + dy, Z + dz);

    public Vec3d ToVec3d() => new(X, Y, Z);
}

/// <summary>A mutable world position; Add changes this vector and returns it.</summary>
public class Vec3d(double x, double y, double z)
{
    public double X { get; set; } = x;
    public double Y { get; set; } = y;
    public double Z { get; set; } = z;

    public Vec3d Add(double dx, double dy, double dz)
    {
        X += dx;
        Y += dy;
        Z += dz;
        return this;
    }

    public double DistanceTo(Vec3d other) =>
        Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y) + (Z - other.Z) * (Z - other.Z));

    public override string ToString() => $"({X}, {Y}, {Z})";
}

public record Vec3i(int X, int Y, int Z);

/// <summary>The six block faces, each with its index, normal and opposite face.</summary>
public class BlockFacing
{
    public static readonly BlockFacing NORTH = new(0, new Vec3i(0, 0, -1));
    public static readonly BlockFacing EAST = new(1, new Vec3i(1, 0, 0));
    public static readonly BlockFacing SOUTH = new(2, new Vec3i(0, 0, 1));
    public static readonly BlockFacing WEST = new(3, new Vec3i(-1, 0, 0));
    public static readonly BlockFacing UP = new(4, new Vec3i(0, 1, 0));
    public static readonly BlockFacing DOWN = new(5, new Vec3i(0, -1, 0));
    private static readonly BlockFacing[] _all = [NORTH, EAST, SOUTH, WEST, UP, DOWN];

    private BlockFacing(int index, Vec3i normal)
    {
        Index = index;
        Normali = normal;
    }

    public int Index { get; }
    public Vec3i Normali { get; }
    public BlockFacing Opposite => _all[Index ^ (Index < 4 ? 2 : 1)];
}

public record Cuboidf(float X1, float Y1, float Z1, float X2, float Y2, float Z2);
