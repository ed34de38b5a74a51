/*
 * Stand-in for the Gui framework's basic widgets (Gui.Widgets.Basic): text and icons, which hold
 * what they would show.
 */
using Gui.Rendering.Text;
using Gui.Widgets.Framework;
using OpenTK.Mathematics;

namespace Gui.Widgets.Basic;

public class Text(string text, TextStyle? style = null, Key? key = null) : Widget(key)
{
    public string Content { get; } = text;
    public TextStyle Style { get; } = style ?? new();

    internal override string Describe() => $"\"{Content}\"";
}

/// <summary>Text with the game's VTML markup.</summary>
public class VtmlText(string vtml, TextStyle? style = null, Key? key = null) : Text(vtml, style, key);

public class Icon(string domain, string path, float iconSize, Vector4 color, Key? key = null) : Widget(key)
{
    public string Domain { get; } = domain;
    public string Path { get; } = path;
    public float IconSize { get; } = iconSize;
    public Vector4 Color { get; } = color;

    internal override string Describe() => $"{Domain}:{Path}";
}
