/*
 * Stand-in for OpenTK.Mathematics: the two vector structs the mod and the Gui stand-in use, with
 * value equality.
 */
namespace OpenTK.Mathematics;

public record struct Vector2(float X, float Y);

public record struct Vector4(float X, float Y, float Z, float W)
{
    public Vector4(float value) : this(value, value, value, value) { }
}
