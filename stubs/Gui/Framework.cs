/*
 * Stand-in for the Gui widget framework's core (Gui.Widgets.Framework): widgets, states, the
 * element tree that mounts them, rebuilds dirty elements and keeps or disposes states, notifiers,
 * the listenable builder and the default theme. There is no layout and nothing is drawn.
 */
using OpenTK.Mathematics;

namespace Gui.Widgets.Framework;

public abstract class Key;

public sealed class ValueKey<T>(T value) : Key
{
    public T Value { get; } = value;

    public override bool Equals(object? obj) => obj is ValueKey<T> other && Equals(other.Value, Value);

    public override int GetHashCode() => Value?.GetHashCode() ?? 0;
}

public abstract class Widget(Key? key = null)
{
    public Key? Key { get; } = key;

    /// <summary>The children a framework widget holds; the element tree mounts them.</summary>
    internal virtual IReadOnlyList<Widget> Children => [];

    /// <summary>The text, number or icon the widget shows, for the tree dump.</summary>
    internal virtual string? Describe() => null;

    internal static IReadOnlyList<Widget> One(Widget? child) => child is null ? [] : [child];
}

public abstract class StatelessWidget(Key? key = null) : Widget(key)
{
    public abstract Widget Build(BuildContext context);
}

public abstract class StatefulWidget(Key? key = null) : Widget(key)
{
    public abstract State CreateState();
}

public abstract class State
{
    public Element Element { get; internal set; } = null!;

    internal abstract void SetWidget(StatefulWidget widget);

    public virtual void InitState() { }

    public abstract Widget Build(BuildContext context);

    /// <summary>Runs the change and marks the element dirty: the dialog rebuilds it on its next frame.</summary>
    protected void SetState(Action change)
    {
        change();
        Element.MarkDirty();
    }

    public virtual void Dispose() { }
}

public abstract class State<T> : State where T : StatefulWidget
{
    public T Widget { get; private set; } = null!;

    internal override void SetWidget(StatefulWidget widget) => Widget = (T)widget;
}

public abstract class BuildContext;

/// <summary>Its size stays zero: there is no layout.</summary>
public class RenderObject
{
    public Vector2 Size { get; }
}

/// <summary>One mounted widget, with its state when the widget is stateful, in a dialog's tree.</summary>
public class Element(Widget widget, GuiBase owner, int depth) : BuildContext
{
    private readonly List<Element> _children = [];
    internal readonly int Depth = depth;
    internal bool Dirty;
    internal bool Mounted;
    private State? _state;

    public Widget Widget { get; private set; } = widget;
    public GuiBase Owner { get; } = owner;
    public RenderObject RenderObject { get; } = new();
    public IReadOnlyList<Element> Children => _children;

    internal void Mount()
    {
        if (Widget is StatefulWidget stateful)
        {
            _state = stateful.CreateState();
            _state.Element = this;
            _state.SetWidget(stateful);
            _state.InitState();
        }
        Mounted = true;
        Rebuild();
    }

    /// <summary>
    /// Builds the children again. A child keeps its element (and state) where the new widget has
    /// the same type and key as the old one at that place; otherwise the old one is unmounted and
    /// the new one mounted.
    /// </summary>
    internal void Rebuild()
    {
        Dirty = false;
        IReadOnlyList<Widget> next = Widget switch
        {
            StatelessWidget stateless => [stateless.Build(this)],
            StatefulWidget => [_state!.Build(this)],
            _ => Widget.Children,
        };
        for (int i = Children.Count - 1; i >= next.Count; i--)
        {
            _children[i].Unmount();
            _children.RemoveAt(i);
        }
        for (int i = 0; i < next.Count; i++)
        {
            if (i < Children.Count && Children[i].Widget.GetType() == next[i].GetType() && Equals(Children[i].Widget.Key, next[i].Key))
            {
                Children[i].Update(next[i]);
                continue;
            }
            if (i < Children.Count) Children[i].Unmount();
            Element child = new(next[i], Owner, Depth + 1);
            if (i < _children.Count) _children[i] = child;
            else _children.Add(child);
            child.Mount();
        }
    }

    private void Update(Widget widget)
    {
        Widget = widget;
        _state?.SetWidget((StatefulWidget)widget);
        Rebuild();
    }

    /// <summary>Disposes the subtree's states, deepest first.</summary>
    internal void Unmount()
    {
        foreach (Element child in Children) child.Unmount();
        _children.Clear();
        Mounted = false;
        _state?.Dispose();
    }

    internal void MarkDirty()
    {
        if (!Mounted || Dirty) return;
        Dirty = true;
        Owner.MarkDirty(this);
    }

    internal void Dump(System.Text.StringBuilder text)
    {
        text.Append(' ', Depth * 2).Append(Widget.GetType().Name);
        if (Widget.Describe() is { } shown) text.Append(' ').Append(shown);
        text.AppendLine();
        foreach (Element child in Children) child.Dump(text);
    }
}

public class ChangeNotifier : IDisposable
{
    private readonly List<Action> _listeners = [];

    public void AddListener(Action listener) => _listeners.Add(listener);

    public void RemoveListener(Action listener) => _listeners.Remove(listener);

    protected void NotifyListeners()
    {
        foreach (Action listener in _listeners.ToArray()) listener();
    }

    public virtual void Dispose() => _listeners.Clear();
}

/// <summary>Notifies when its value changes.</summary>
public class ValueNotifier<T>(T value) : ChangeNotifier
{
    private T _value = value;

    public T Value
    {
        get => _value;
        set
        {
            if (EqualityComparer<T>.Default.Equals(_value, value)) return;
            _value = value;
            NotifyListeners();
        }
    }
}

/// <summary>Builds its child again whenever the listenable notifies.</summary>
public class ListenableBuilder(ChangeNotifier listenable, Func<BuildContext, Widget> builder, Key? key = null)
    : StatefulWidget(key)
{
    public ChangeNotifier Listenable { get; } = listenable;
    public Func<BuildContext, Widget> Builder { get; } = builder;

    public override State CreateState() => new ListenableBuilderState();
}

internal class ListenableBuilderState : State<ListenableBuilder>
{
    public override void InitState() => Widget.Listenable.AddListener(OnChanged);

    private void OnChanged() => SetState(() => { });

    public override Widget Build(BuildContext context) => Widget.Builder(context);

    public override void Dispose() => Widget.Listenable.RemoveListener(OnChanged);
}

public record ColorScheme(Vector4 Primary, Vector4 Surface, Vector4 Border, Vector4 OnSurface, Vector4 OnSurfaceVariant);

public record ThemeData(ColorScheme ColorScheme);

public static class Theme
{
    private static readonly ThemeData _default = new(new ColorScheme(
        new Vector4(0.85f, 0.65f, 0.3f, 1f), new Vector4(0.1f, 0.09f, 0.08f, 1f), new Vector4(1f),
        new Vector4(0.96f, 0.94f, 0.9f, 1f), new Vector4(0.75f, 0.72f, 0.68f, 1f)));

    /// <summary>The one default theme.</summary>
    public static ThemeData Of(BuildContext context) => _default;
}
