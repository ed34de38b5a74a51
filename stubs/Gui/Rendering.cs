/*
 * Stand-in for the Gui framework's colour helpers (Gui.Rendering), parsing through SkiaSharp.
 */
using OpenTK.Mathematics;
using SkiaSharp;

namespace Gui.Rendering;

public static class SkiaExtensions
{
    /// <summary>"#rrggbb" (or "#aarrggbb") to a 0–1 RGBA vector.</summary>
    public static Vector4 FromHex(this string hex)
    {
        SKColor color = SKColor.Parse(hex);
        return new Vector4(color.Red / 255f, color.Green / 255f, color.Blue / 255f, color.Alpha / 255f);
    }

    public static Vector4 WithAlpha(this Vector4 color, float alpha) => color with { W = alpha };
}
