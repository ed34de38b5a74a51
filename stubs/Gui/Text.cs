/*
 * Stand-in for the Gui framework's text styles (Gui.Rendering.Text).
 */
using OpenTK.Mathematics;

namespace Gui.Rendering.Text;

public enum FontWeight { Normal, Semibold, Bold }

public enum TextAlignment { Left, Center, Right }

public class TextStyle
{
    public float FontSize { get; init; } = 14;
    public Vector4 Color { get; init; } = new(1f);
    public FontWeight Weight { get; init; }
    public TextAlignment Align { get; init; }
    public float OutlineWidth { get; init; }
    public Vector4 OutlineColor { get; init; }
}
