/*
 * Lists the interactions currently held by a BlockEntityInteractionSource as a column of
 * WorldInteractionRow widgets. The state registers a listener in InitState, rebuilds on each
 * notification, and removes the listener in Dispose.
 */
using System.Collections.Generic;
using Gui.Core.Layout;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using Vintagestory.API.Client;

namespace HudUI.Widgets;

/// <summary>
/// Stateful widget that subscribes to a BlockEntityInteractionSource and rebuilds
/// when interactions are resolved.
/// </summary>
internal class WorldInteractionHelp : StatefulWidget
{
    public WorldInteractionHelp(ICoreClientAPI capi, BlockEntityInteractionSource source, Key? key = null)
        : base(key)
    {
        Capi = capi;
        Source = source;
    }

    public ICoreClientAPI Capi { get; }
    public BlockEntityInteractionSource Source { get; }

    public override State CreateState() => new WorldInteractionHelpState();
}

internal class WorldInteractionHelpState : State<WorldInteractionHelp>
{
    public override void InitState()
    {
        base.InitState();
        Widget.Source.AddListener(OnChanged);
    }

    private void OnChanged()
    {
        // The empty SetState only marks the widget for rebuild; Build reads the data from Source.
        SetState(() => { });
    }

    public override Widget Build(BuildContext context)
    {
        var interactions = Widget.Source.Interactions;
        if (interactions.Count == 0)
            return new SizedBox();

        // Whole seconds of world time, e.g. 12345 ms gives 12. It is computed once per build, so
        // every row gets the same value.
        int cycleIndex = (int)(Widget.Capi.World.ElapsedMilliseconds / 1000);

        var rows = new List<Widget>(interactions.Count);
        // Rows are keyed by position, so row i is matched with the previous row i across rebuilds.
        for (int i = 0; i < interactions.Count; i++)
            rows.Add(new WorldInteractionRow(interactions[i], cycleIndex,
                new ValueKey<int>(i)));

        return new Column(2, MainAxisAlignment.Start,
            CrossAxisAlignment.Start, MainAxisSize.Min, rows);
    }

    public override void Dispose()
    {
        Widget.Source.RemoveListener(OnChanged);
        base.Dispose();
    }
}
