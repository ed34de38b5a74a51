/*
 * Shows one row per resolved interaction for the held item. The state rebuilds whenever the source
 * notifies, and passes each row a shared whole-second clock taken from world time. When there are
 * no interactions, it draws an empty box instead.
 */
using System;
using System.Collections.Generic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace HudUI.Widgets;

/// <summary>
/// A column of icon + short text hints for the controls valid for the held item.
/// Hover a hint to see its full description.
/// </summary>
internal class HeldItemInteractionHelp(
    ICoreClientAPI capi,
    HeldItemInteractionSource source,
    Key? key = null) : StatefulWidget(key)
{
    public ICoreClientAPI Capi { get; } = capi;
    public HeldItemInteractionSource Source { get; } = source;

    public override State CreateState() => new HeldItemInteractionHelpState();
}

internal class HeldItemInteractionHelpState : State<HeldItemInteractionHelp>
{
    public override void InitState()
    {
        base.InitState();
        // The listener is removed again in Dispose.
        Widget.Source.AddListener(OnChanged);
    }

    private void OnChanged() => SetState(() => { });

    public override Widget Build(BuildContext context)
    {
        IReadOnlyList<ResolvedInteraction> interactions = Widget.Source.Interactions;
        if (interactions.Count == 0)
        {
            // An empty SizedBox keeps the slot in the layout when there is nothing to show.
            return new SizedBox();
        }
        // The clock is the world's elapsed milliseconds cut to whole seconds, so 12,750 ms gives
        // 12 and every row in a build sees the same value.
        int currentTime = (int)(Widget.Capi.World.ElapsedMilliseconds / 1000);
        var rows = new List<Widget>(interactions.Count);
        for (int i = 0; i < interactions.Count; i++)
        {
            // Rows are keyed by position, so a changed list reuses row state by index, not by
            // interaction.
            rows.Add(new HeldInteractionRow(interactions[i], currentTime, new ValueKey<int>(i)));
        }
        return new Column(3f, crossAxisAlignment: CrossAxisAlignment.Center, children: rows);
    }

    public override void Dispose()
    {
        Widget.Source.RemoveListener(OnChanged);
        base.Dispose();
    }
}
