/*
 * Keeps the registry of status bars and tells listeners when it changes. Embedded bars sit in an
 * ordered list that the panel reads through Bars, while standalone bars each own a dialog that is
 * opened as soon as the bar is registered. Ids are unique across both lists, so adding a duplicate
 * id throws whichever list holds it. Only changes to the embedded list or removals call
 * NotifyListeners; adding a standalone bar does not, since the panel never shows those bars.
 */
using System.Collections.Generic;
using System.Linq;
using Gui.Widgets.Framework;
using Vintagestory.API.Client;

namespace HudUI.Widgets;

/// <summary>
/// Controller that manages registered status bars.
/// </summary>
public class EdgeBarController : ChangeNotifier
{
    /// <summary>
    /// Current singleton instance, if any.
    /// </summary>
    public static EdgeBarController? Instance { get; internal set; }

    /// <summary>
    /// Order here is display order: the panel keeps this sequence when it splits the bars by side.
    /// </summary>
    private readonly List<(string Id, EdgeBarSide Side, EdgeBarConfig Config)> _bars = [];
    /// <summary>
    /// Each dialog is kept so RemoveBar can close it later.
    /// </summary>
    private readonly List<(string Id, HudStandaloneBar Dialog, EdgeBarConfig Config)> _standaloneDialogs = [];
    internal IReadOnlyList<(string Id, EdgeBarSide Side, EdgeBarConfig Config)> Bars => _bars;

    /// <summary>
    /// Registers a new status bar. Must be called before Gui.Build().
    /// </summary>
    /// <param name="id">Unique identifier for the bar.</param>
    /// <param name="side">Which edge to display it on.</param>
    /// <param name="config">Visual and data configuration.</param>
    /// <param name="insertAt">Position within the same side's bars, or null to append.</param>
    public void AddBar(string id, EdgeBarSide side, EdgeBarConfig config, int? insertAt = null)
    {
        if (HasBar(id))
        {
            throw new System.ArgumentException($"Bar with id '{id}' already registered.", nameof(id));
        }
        if (insertAt is null)
        {
            _bars.Add((id, side, config));
        }
        else
        {
            // insertAt counts only bars on the same side, so it is turned into an index in the
            // shared list. Example: [A(Left), B(Right), C(Left)] with insertAt 1 on Left skips B,
            // matches C at i=2 and gives [A, B, new, C]. An insertAt past the same-side count, or
            // a negative one, never matches and appends.
            int sameSideCount = 0;
            int insertIndex = _bars.Count;
            for (int i = 0; i < _bars.Count; i++)
            {
                if (_bars[i].Side != side)
                {
                    continue;
                }
                if (sameSideCount == insertAt.Value)
                {
                    insertIndex = i;
                    break;
                }
                sameSideCount++;
            }
            _bars.Insert(insertIndex, (id, side, config));
        }
        NotifyListeners();
    }

    /// <summary>
    /// Registers a bar that displays in its own GuiDialog window instead of embedded in the main layout.
    /// Can be called after launch.
    /// </summary>
    public void AddStandaloneBar(string id, EdgeBarConfig config, ICoreClientAPI capi)
    {
        if (HasBar(id))
        {
            throw new System.ArgumentException($"Bar with id '{id}' already registered.", nameof(id));
        }
        // The dialog is opened before it is recorded, so a throwing constructor or open leaves
        // nothing registered.
        HudStandaloneBar dialog = new(capi, id, config);
        dialog.TryOpen();
        _standaloneDialogs.Add((id, dialog, config));
    }

    /// <summary>
    /// Removes a registered bar by its ID.
    /// </summary>
    public void RemoveBar(string id)
    {
        // The id is removed from both lists, and listeners are notified only if something was
        // actually removed.
        bool changed = _bars.RemoveAll(b => b.Id == id) > 0;
        // The loop runs backwards so RemoveAt does not shift entries that have not been checked
        // yet.
        for (int i = _standaloneDialogs.Count - 1; i >= 0; i--)
        {
            if (_standaloneDialogs[i].Id != id)
            {
                continue;
            }
            ((GuiDialog)_standaloneDialogs[i].Dialog).TryClose();
            _standaloneDialogs.RemoveAt(i);
            changed = true;
        }
        if (changed)
        {
            NotifyListeners();
        }
    }

    /// <summary>
    /// Checks if a bar with the given ID is registered.
    /// </summary>
    public bool HasBar(string id) =>
        _bars.Any(b => b.Id == id) || _standaloneDialogs.Any(d => d.Id == id);

    /// <summary>
    /// Attempts to get the configuration for a registered bar.
    /// </summary>
    public bool TryGetBar(string id, out EdgeBarSide side, out EdgeBarConfig? config)
    {
        // Only embedded bars are searched; a standalone id returns false here even though HasBar
        // reports it.
        foreach (var bar in _bars)
        {
            if (bar.Id == id)
            {
                side = bar.Side;
                config = bar.Config;
                return true;
            }
        }
        // Left is only a placeholder for the out parameter when nothing is found.
        side = EdgeBarSide.Left;
        config = null;
        return false;
    }
}
