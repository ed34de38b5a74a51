/*
 * Holds the animation state for one bar. A ticker advances a scroll offset and a flash phase each
 * frame, and value-source changes are forwarded as change notifications. Start must be called
 * before the bar animates, and Dispose undoes both subscriptions.
 */
using Gui.Widgets.Animations;
using Gui.Widgets.Framework;

namespace HudUI.Widgets;

/// <summary>
/// Per-bar runtime state. Lives on the widget state's <c>InitState</c>/<c>Dispose</c>.
/// Drives the noise drift and flash phase tickers.
/// </summary>
internal class EdgeBarEntry : ChangeNotifier
{
    private Ticker? _ticker;

    public EdgeBarEntry(string id, EdgeBarSide side, EdgeBarConfig config)
    {
        Id = id;
        Side = side;
        Config = config;
    }

    /// <summary>Unique identifier for this bar.</summary>
    public string Id { get; }
    /// <summary>Edge the bar is anchored to.</summary>
    public EdgeBarSide Side { get; }
    /// <summary>Backing configuration.</summary>
    public EdgeBarConfig Config { get; }
    /// <summary>Y-offset for the drifting noise.</summary>
    public float NoiseOffset { get; private set; }
    /// <summary>Internal phase for the flash effect.</summary>
    public float FlashPhase { get; private set; }

    /// <summary>Subscribe to the value source and start the drift ticker.</summary>
    public void Start(ITickerProvider provider)
    {
        // The method group is the same delegate that Dispose removes, so the subscription can be
        // undone.
        Config.ValueSource.AddListener(NotifyListeners);
        _ticker = provider.CreateTicker(delta => Tick((float)delta.TotalSeconds));
        _ticker.Start();
    }

    private void Tick(float dt)
    {
        // The offset grows without bound at 15 units per second, so after 2 s it has moved by 30.
        NoiseOffset += dt * 15f;
        float v = Config.ValueSource.Value;
        // Flashing needs a value strictly between 0 and the threshold. With threshold 0.2 and
        // value 0.1, the phase reaches 1.5 after 0.5 s, while a value of exactly 0 resets it and
        // stops the pulse.
        if (v < Config.FlashThreshold && v > 0f)
        {
            FlashPhase += dt * 3f;
        }
        else
        {
            FlashPhase = 0f;
        }
        // The entry notifies every tick, not only on change, because the offset moves every frame.
        NotifyListeners();
    }

    /// <inheritdoc />
    public override void Dispose()
    {
        Config.ValueSource.RemoveListener(NotifyListeners);
        _ticker?.Dispose();
        _ticker = null;
        base.Dispose();
    }
}
