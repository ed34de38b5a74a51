/*
 * Stand-in for the Gui framework's dialog base and world anchor (namespace Gui). A GuiBase mounts
 * its widget tree when it opens, advances its tickers and rebuilds dirty elements on each frame,
 * and disposes every state when it closes or is disposed. Nothing is laid out or drawn; DumpTree
 * prints the tree as text instead.
 */
using Gui.Widgets.Animations;
using Gui.Widgets.Framework;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.MathTools;

namespace Gui;

public class WindowConfig
{
    public bool Draggable { get; init; }
    public bool Resizable { get; init; }
    public Vector2 MinSize { get; init; }
}

public abstract class GuiBase(ICoreClientAPI capi) : GuiDialog(capi), ITickerProvider
{
    private readonly List<Ticker> _tickers = [];
    private readonly List<Element> _dirty = [];

    public WindowConfig? WindowConfig { get; private set; }
    public Vector2 WindowPos { get; set; }
    public Element? RootElement { get; private set; }

    /// <summary>How many frames the dialog drew (ran its base OnRenderGUI).</summary>
    public int FramesDrawn { get; private set; }

    protected abstract Widget Build();

    protected abstract WindowConfig CreateWindowConfig();

    protected virtual void OnShrinkWrapLayoutCompleted() { }

    public ITickerProvider GetTickerProvider() => this;

    public Ticker CreateTicker(Action<TimeSpan> onTick)
    {
        Ticker ticker = new(onTick, _tickers);
        _tickers.Add(ticker);
        return ticker;
    }

    /// <summary>Mounts the tree (once while open), then reports the layout as done.</summary>
    public override void OnGuiOpened()
    {
        if (RootElement is not null) return;
        WindowConfig = CreateWindowConfig();
        RootElement = new Element(Build(), this, 0);
        RootElement.Mount();
        OnShrinkWrapLayoutCompleted();
    }

    public new virtual bool TryClose() => base.TryClose();

    public override void OnGuiClosed() => Unmount();

    /// <summary>Advances the running tickers by the frame time, then rebuilds the dirty elements.</summary>
    public override void OnRenderGUI(float deltaTime)
    {
        FramesDrawn++;
        foreach (Ticker ticker in _tickers.ToArray())
            if (ticker.IsActive) ticker.Advance(TimeSpan.FromSeconds(deltaTime));
        while (_dirty.Count > 0)
        {
            List<Element> batch = [.. _dirty.OrderBy(e => e.Depth)];
            _dirty.Clear();
            foreach (Element element in batch)
                if (element.Dirty && element.Mounted) element.Rebuild();
        }
    }

    internal void MarkDirty(Element element) => _dirty.Add(element);

    public override void Dispose()
    {
        Unmount();
        base.Dispose();
    }

    private void Unmount()
    {
        RootElement?.Unmount();
        RootElement = null;
        _dirty.Clear();
    }

    /// <summary>The element tree, one widget a line with the text, number or icon it shows.</summary>
    public string DumpTree()
    {
        System.Text.StringBuilder text = new();
        RootElement?.Dump(text);
        return text.ToString();
    }
}

/// <summary>Projects a world position to screen pixels (divided by the GUI scale).</summary>
public class WorldAnchor
{
    public Vec3d? WorldPos { get; set; }

    /// <summary>The share of the panel's width placed left of the projected point.</summary>
    public double Align { get; set; }

    /// <summary>False when there is no position or it lies behind the camera.</summary>
    public bool TryProject(double[] projection, double[] view, int frameWidth, int frameHeight, float guiScale,
        Vector2 panelSize, out Vector2 screenPos)
    {
        screenPos = default;
        if (WorldPos is null) return false;
        double[] clip = Multiply(projection, Multiply(view, [WorldPos.X, WorldPos.Y, WorldPos.Z, 1]));
        if (clip[3] <= 0) return false;
        double x = (clip[0] / clip[3] * 0.5 + 0.5) * frameWidth / guiScale;
        double y = (0.5 - clip[1] / clip[3] * 0.5) * frameHeight / guiScale;
        screenPos = new Vector2((float)(x - panelSize.X * Align), (float)y);
        return true;
    }

    private static double[] Multiply(double[] columnMajor, double[] vector)
    {
        var result = new double[4];
        for (int row = 0; row < 4; row++)
            for (int col = 0; col < 4; col++)
                result[row] += columnMajor[col * 4 + row] * vector[col];
        return result;
    }
}
