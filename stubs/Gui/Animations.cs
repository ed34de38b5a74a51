/*
 * Stand-in for the Gui framework's animations (Gui.Widgets.Animations): tickers that the owning
 * dialog advances each frame, the animation controller, curves, tweens and the animated builder.
 */
using Gui.Widgets.Framework;

namespace Gui.Widgets.Animations;

public interface ITickerProvider
{
    Ticker CreateTicker(Action<TimeSpan> onTick);
}

/// <summary>While started, its callback gets the time since the previous frame.</summary>
public class Ticker(Action<TimeSpan> onTick, ICollection<Ticker> owner)
{
    public bool IsActive { get; private set; }

    public void Start() => IsActive = true;

    public void Stop() => IsActive = false;

    internal void Advance(TimeSpan elapsed) => onTick(elapsed);

    public void Dispose()
    {
        IsActive = false;
        owner.Remove(this);
    }
}

public abstract class Animation : ChangeNotifier
{
    public abstract double Value { get; }
}

/// <summary>Runs its value from Forward's start up to 1 over the duration, then stops; notifies each tick.</summary>
public class AnimationController : Animation
{
    private readonly TimeSpan _duration;
    private readonly Ticker _ticker;
    private double _value;

    public AnimationController(TimeSpan duration, ITickerProvider provider)
    {
        _duration = duration;
        _ticker = provider.CreateTicker(OnTick);
    }

    public override double Value => _value;

    public void Forward(double from = 0)
    {
        _value = from;
        _ticker.Start();
        NotifyListeners();
    }

    private void OnTick(TimeSpan elapsed)
    {
        _value = Math.Min(1, _value + elapsed / _duration);
        if (_value >= 1) _ticker.Stop();
        NotifyListeners();
    }

    public override void Dispose()
    {
        _ticker.Dispose();
        base.Dispose();
    }
}

public sealed class Curve(Func<double, double> transform)
{
    public double Transform(double t) => transform(t);
}

public static class Curves
{
    public static readonly Curve EaseInQuint = new(t => Math.Pow(t, 5));
}

public class CurvedAnimation(Animation parent, Curve curve) : Animation
{
    public override double Value => curve.Transform(parent.Value);
}

public abstract class Tween<T>(T begin, T end)
{
    public T Begin { get; } = begin;
    public T End { get; } = end;

    public T Evaluate(Animation animation) => Lerp(animation.Value);

    protected abstract T Lerp(double t);
}

public class FloatTween(float begin, float end) : Tween<float>(begin, end)
{
    protected override float Lerp(double t) => (float)(Begin + (End - Begin) * t);
}

public class AnimatedBuilder(Animation animation, Func<BuildContext, Widget> builder, Key? key = null)
    : ListenableBuilder(animation, builder, key);
