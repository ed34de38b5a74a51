/*
 * Replaces the vanilla block interaction help with a panel that floats next to the targeted block.
 * Both Harmony prefixes return false, which makes Harmony skip the original methods, so vanilla
 * interaction help never renders and the block info HUD is never composed. HudWorldInteractionHelp
 * builds a WorldInteractionHelp widget from one BlockEntityInteractionSource. Each frame it checks
 * visibility and range, then projects the block position to the screen through a WorldAnchor and
 * moves the window there before drawing.
 */
using Gui;
using Gui.Rendering;
using Gui.Widgets.Framework;
using HarmonyLib;
using HudUI.Widgets;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.API.MathTools;
using Vintagestory.Client.NoObf;

namespace HudUI;

[HarmonyPatch(typeof(HudElementInteractionHelp), nameof(HudElementInteractionHelp.OnRenderGUI))]
public static class HudInteractionHelpRenderPatch
{
    [HarmonyPrefix]
    public static bool Prefix() => false;
}

[HarmonyPatch(typeof(HudElementBlockAndEntityInfo), "ComposeBlockInfoHud")]
public static class HudBlockInfoRenderPatch
{
    [HarmonyPrefix]
    public static bool Prefix() => false;
}

public class HudWorldInteractionHelp(ICoreClientAPI capi) : GuiBase(capi)
{
    /// <summary>
    /// Created on the first Build and reused across rebuilds; Dispose disposes and nulls it, after
    /// which OnRenderGUI draws nothing.
    /// </summary>
    private BlockEntityInteractionSource? _source;

    private bool _visible = true;
    private readonly WorldAnchor _anchor = new() { Align = 0.8 };

    public override EnumDialogType DialogType => EnumDialogType.HUD;

    public override double DrawOrder => 0.05;

    protected override WindowConfig CreateWindowConfig() => new WindowConfig
    {
        Draggable = false,
        Resizable = false,
        MinSize   = new Vector2(0, 0)
    };

    protected override Widget Build()
    {
        // Visibility is seeded from the current setting, and the watcher, added once with the
        // source, keeps it updated when the setting changes, such as through the hotkey handler in
        // HudModSystem.
        _visible = ClientSettings.ShowBlockInteractionHelp;
        if (_source is null) ClientSettings.Inst.AddWatcher<bool>("showBlockInteractionHelp", OnSettingChanged);
        _source ??= new(capi);
        return new WorldInteractionHelp(capi, _source);
    }

    private void OnSettingChanged(bool on) => _visible = on;

    protected override void OnShrinkWrapLayoutCompleted()
    {
        // Project once at the right size — the first OnRenderGUI frame can still
        // carry sub-pixel rounding from yoga before size has converged.
        UpdateWorldPos();
    }

    public override void OnRenderGUI(float deltaTime)
    {
        if (capi.World.Player?.WorldData?.CurrentGameMode == EnumGameMode.Spectator) return;
        if (!_visible || _source is null) return;

        Vec3d? worldPos = _source.GetCurrentWorldPos();
        if (worldPos is null || _source.Interactions.Count == 0) return;

        Vec3d? playerPos = capi.World.Player?.Entity?.Pos.XYZ;
        if (playerPos is null) return;
        // Targets farther than 8 units from the player position are skipped; a block 8.5 away
        // hides the panel.
        if (playerPos.DistanceTo(worldPos) > 8) return;

        // Once the block is in range and has interactions, UpdateWorldPos must
        // run even if the cursor isn't over it — otherwise the widget only
        // projects on mouse transitions, leaving a stale position from the
        // last time the player faced the block.
        if (!UpdateWorldPos(worldPos)) return;
        // The position is refreshed before this check, but drawing only happens while the mouse is
        // grabbed.
        if ((capi.World as ClientMain)?.MouseGrabbed != true) return;

        base.OnRenderGUI(deltaTime);
    }

    /// <summary>
    /// Uses the source's current target when no position is given, and the rendered panel size,
    /// which is zero before the first layout. Returns false without moving the window when there is
    /// no target or projection fails.
    /// </summary>
    private bool UpdateWorldPos(Vec3d? worldPos = null)
    {
        worldPos ??= _source?.GetCurrentWorldPos();
        if (worldPos is null) return false;

        _anchor.WorldPos = worldPos;
        Vector2 size = RootElement?.RenderObject?.Size ?? default;
        if (!_anchor.TryProject(
            capi.Render.PerspectiveProjectionMat,
            capi.Render.PerspectiveViewMat,
            capi.Render.FrameWidth,
            capi.Render.FrameHeight,
            RuntimeEnv.GUIScale,
            size,
            out Vector2 screenPos))
            return false;

        WindowPos = screenPos;
        return true;
    }

    /// <summary>
    /// The panel never takes keyboard or mouse input.
    /// </summary>
    public override bool ShouldReceiveKeyboardEvents() => false;
    public override bool ShouldReceiveMouseEvents() => false;

    public override void Dispose()
    {
        _source?.Dispose();
        _source = null;
        base.Dispose();
    }
}
