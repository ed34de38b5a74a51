/*
 * Turns WorldInteraction definitions into ResolvedInteraction records for display. It drops
 * interactions that do not currently apply and looks up each one's key bindings. Resolve appends
 * to the caller's list without clearing it and uses ResolveHotkeys for the bindings.
 */
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.API.MathTools;

namespace HudUI.Widgets;

internal static class InteractionResolver
{
    /// <summary>
    /// Resolve world interactions into structured data, appending to the provided output list.
    /// </summary>
    public static void Resolve(
        ICoreClientAPI capi,
        WorldInteraction[] wis,
        BlockSelection? blockSel,
        EntitySelection? entitySel,
        List<ResolvedInteraction> result)
    {
        foreach (WorldInteraction wi in wis)
        {
            ItemStack[]? stacks = wi.Itemstacks;
            // When an interaction has both fixed stacks and a GetMatchingStacks callback, the
            // callback's result replaces the stacks. A null or empty result drops the interaction.
            if (stacks != null && wi.GetMatchingStacks != null)
            {
                stacks = wi.GetMatchingStacks(wi, blockSel, entitySel);
                if (stacks == null || stacks.Length == 0) continue;
            }

            // ShouldApply is only checked for interactions without stacks, so an interaction with
            // stacks is kept even if it has a ShouldApply.
            if (stacks == null && wi.ShouldApply != null && !wi.ShouldApply(wi, blockSel, entitySel))
                continue;

            List<ResolvedHotkey> hotKeys = ResolveHotkeys(capi, wi);
            // Mouse buttons other than Left or Right are stored as null.
            result.Add(new ResolvedInteraction
            {
                Stacks = stacks,
                MouseButton = wi.MouseButton is EnumMouseButton.Left or EnumMouseButton.Right ? wi.MouseButton : null,
                RequireFreeHand = wi.RequireFreeHand,
                Hotkeys = hotKeys,
                ActionText = Lang.Get(wi.ActionLangCode),
            });
        }
    }

    public static List<ResolvedHotkey> ResolveHotkeys(ICoreClientAPI capi, WorldInteraction wi)
    {
        var hotKeys = new List<ResolvedHotkey>();
        // HotKeyCodes wins when present; otherwise the single HotKeyCode is used. With neither,
        // the interaction gets an empty hotkey list. Codes with no registered hotkey are skipped.
        foreach (string code in wi.HotKeyCodes ?? (wi.HotKeyCode != null ? [wi.HotKeyCode] : []))
        {
            HotKey? hk = capi.Input.GetHotKeyByCode(code);
            if (hk == null) continue;

            var kc = hk.CurrentMapping;
            if (kc.IsMouseButton(kc.KeyCode))
                hotKeys.Add(new ResolvedHotkey { IsMouseButton = true, MouseButtonIndex = kc.KeyCode - 240 });
            else
                hotKeys.Add(new ResolvedHotkey { Ctrl = kc.Ctrl, Shift = kc.Shift, KeyName = kc.PrimaryAsString() });
        }

        return hotKeys;
    }
}
