/*
 * Replaces the vanilla status bars with edge bars that are fed by polling the player's attributes.
 * StartClientSide removes the vanilla HUD dialogs and applies the assembly's Harmony patches. It
 * then creates a pair of notifiers per stat, registers a 20 ms tick listener and adds the
 * permanent bars. Each tick, the Read methods copy the player's attributes into the current/max
 * fields and push a 0–1 fraction into one notifier and a display number into the other. Tooltip
 * callbacks read the same fields when they run, so they show the latest tick's values, and oxygen
 * is the only bar added and removed at runtime.
 */
using Gui.Hud;
using Gui.Widgets.Framework;
using HydrateOrDiedrate;
using HydrateOrDiedrate.HUD;
using HarmonyLib;
using HudUI.Widgets;
using System.Collections.Generic;
using Vintagestory.API;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.Client;
using Vintagestory.Client.NoObf;

using static Gui.Rendering.SkiaExtensions;
using static HudUI.Widgets.EdgeBarSide;

namespace HudUI;

public class HudModSystem : ModSystem
{
    private ICoreClientAPI _api;
    /// <summary>
    /// Raw values from the last successful read; a read that bails out leaves them unchanged, so
    /// tooltips keep showing the previous numbers.
    /// </summary>
    private float _currentHp;
    private float _currentOxygen;
    private float _currentSaturation;
    private float _currentThirst;
    /// <summary>
    /// The HUD dialogs opened once the player is ready; Dispose closes and disposes them.
    /// </summary>
    private readonly List<GuiDialog> _dialogs = [];
    private Harmony? _harmony;
    /// <summary>
    /// Each stat has two notifiers: the plain one carries the fill fraction current / max, and the
    /// Display one carries the number shown with the icon, whose scale differs per stat.
    /// </summary>
    private ValueNotifier<float> _healthDisplayNotifier;
    private ValueNotifier<float> _healthNotifier;
    private float _maxHp;
    private float _maxOxygen;
    private float _maxSaturation;
    private float _maxThirst;
    private ValueNotifier<float> _oxygenDisplayNotifier;
    private ValueNotifier<float> _oxygenNotifier;
    private ValueNotifier<float> _saturationDisplayNotifier;
    private ValueNotifier<float> _saturationNotifier;
    private ValueNotifier<float> _thirstDisplayNotifier;
    /// <summary>
    /// Only created when hydrateordiedrate is enabled and stays null otherwise; the thirst code
    /// guards every use with that same condition.
    /// </summary>
    private ValueNotifier<float>? _thirstNotifier;
    private ValueNotifier<float> _stabilityDisplayNotifier;
    private ValueNotifier<float> _stabilityNotifier;
    /// <summary>
    /// Read once from world config at start with a default of true; when false the stability
    /// notifiers are never created.
    /// </summary>
    private bool _temporalStabilityEnabled;

    public override double ExecuteOrder() => 0.02;

    public override void StartClientSide(ICoreClientAPI api)
    {
        _api = api;
        HudUiConfig.Current = api.LoadModConfig<HudUiConfig>("hudui.json") ?? new();

        VanillaDialogCleanup.RemoveDialog(api, d => d is HudStatbar);
        VanillaDialogCleanup.RemoveDialog(api, d => d is HudHotbar);
        VanillaDialogCleanup.RemoveDialog(api, d => d is HudElementInteractionHelp);

        // PatchAll applies every Harmony patch class in this assembly, including the prefixes that
        // suppress vanilla interaction help and block info; Dispose removes them by the same id.
        _harmony = new("gui.hud.patches");
        _harmony.PatchAll();

        // The hotkey now flips the client setting that HudWorldInteractionHelp reads and watches.
        ScreenManager.hotkeyManager.SetHotKeyHandler(
            "blockinteractionhelp",
            _ => {
                ClientSettings.ShowBlockInteractionHelp = !ClientSettings.ShowBlockInteractionHelp;
                return true;
            },
            strobe: true
        );

        // The controller must exist before any bar is added; RegisterBars and ReadOxygen both
        // return early when Instance is null.
        EdgeBarController.Instance = new();

        // Fraction notifiers start at 1 (full) and display notifiers at 0 until the first tick
        // supplies real values; they must exist before RegisterBars hands them to the bar configs.
        _healthNotifier = new(1f);
        _healthDisplayNotifier = new(0f);
        _saturationNotifier = new(1f);
        _saturationDisplayNotifier = new(0f);
        _oxygenNotifier = new(1f);
        _oxygenDisplayNotifier = new(0f);

        // The null check keeps an existing thirst notifier if this runs again.
        if (IsHydrateInstalled(_api) && _thirstNotifier is null)
        {
            _thirstNotifier = new(1f);
            _thirstDisplayNotifier = new(0f);
        }

        _temporalStabilityEnabled = api.World.Config.GetBool("temporalStability", defaultValue: true);
        if (_temporalStabilityEnabled)
        {
            _stabilityNotifier = new(1f);
            // The display starts at 100, matching a full fraction of 1 scaled by 100 in
            // ReadTemporalStability.
            _stabilityDisplayNotifier = new(100f);
        }

        _api.Event.RegisterGameTickListener(OnGameTick, 20);
        RegisterBars(api);

        // The hydrateordiedrate thirst HUD is removed once the player is ready rather than here at
        // start.
        if (IsHydrateInstalled(api)) api.Event.IsPlayerReady += (ref EnumHandling _) => {
            VanillaDialogCleanup.RemoveDialog(api, d => d is HudElementThirstBar);

            return true;
        };
        api.Event.IsPlayerReady += OnPlayerReady;
    }

    /// <summary>
    /// Opens what replaces the vanilla HUD: the edge bars around the hotbar, the world interaction
    /// help and the block info.
    /// </summary>
    private bool OnPlayerReady(ref EnumHandling handling)
    {
        _dialogs.AddRange([new HudEdgeBars(_api), new HudWorldInteractionHelp(_api), new HudBlockInfo(_api)]);
        foreach (GuiDialog dialog in _dialogs) dialog.TryOpen();
        return true;
    }

    private bool IsHydrateInstalled(ICoreClientAPI capi) => capi.ModLoader.IsModEnabled("hydrateordiedrate");

    /// <summary>
    /// Each read returns silently on missing data and keeps the previous values, so one absent
    /// attribute does not stop the others.
    /// </summary>
    private void OnGameTick(float dt)
    {
        ReadHealth();
        ReadSaturation();
        ReadOxygen();
        ReadTemporalStability();
        if (IsHydrateInstalled(_api))
        {
            ReadThirst();
        }
    }

    /// <summary>
    /// A missing value or a max of zero or less leaves everything unchanged, which also keeps
    /// the division safe. Example: 12 of 15 HP gives a fraction of 0.8 and a display value of
    /// 12.
    /// </summary>
    private void ReadHealth()
    {
        EntityPlayer? player = _api?.World?.Player?.Entity;
        if (player is null) return;

        var healthAttr = player.WatchedAttributes.GetTreeAttribute("health");
        if (healthAttr is null) return;

        float? currentHp = healthAttr.TryGetFloat("currenthealth");
        float? maxHp = healthAttr.TryGetFloat("maxhealth");
        if (!currentHp.HasValue || !maxHp.HasValue || maxHp.Value <= 0) return;

        _currentHp = currentHp.Value;
        _maxHp = maxHp.Value;
        _healthNotifier.Value = _currentHp / _maxHp;
        _healthDisplayNotifier.Value = _currentHp;
    }

    private void ReadOxygen()
    {
        EntityPlayer? player = _api?.World?.Player?.Entity;
        if (player is null) return;

        var oxygenAttr = player.WatchedAttributes.GetTreeAttribute("oxygen");
        if (oxygenAttr is null) return;

        float? currentOxygen = oxygenAttr.TryGetFloat("currentoxygen");
        float? maxOxygen = oxygenAttr.TryGetFloat("maxoxygen");
        if (!currentOxygen.HasValue || !maxOxygen.HasValue || maxOxygen.Value <= 0) return;

        _currentOxygen = currentOxygen.Value;
        _maxOxygen = maxOxygen.Value;
        // Example: 3000 of 10000 oxygen gives 0.3 for the bar and 3 for the display, since the display
        // divides by 1000.
        float percent = _currentOxygen / _maxOxygen;

        _oxygenNotifier.Value = percent;
        _oxygenDisplayNotifier.Value = _currentOxygen / 1000f;

        // Handle edge bar visibility (only show when not full)
        EdgeBarController? controller = EdgeBarController.Instance;
        if (controller is null) return;

        // The bar exists only while oxygen is below full: it is added on the first tick under 1 and
        // removed on the first tick back at 1, and HasBar keeps this from adding or removing it
        // repeatedly.
        bool shouldShow = percent < 1f;
        bool isShowing = controller.HasBar("oxygen");

        if (shouldShow && !isShowing)
        {
            var oxygenConfig = new EdgeBarConfig(
                "#219ebc".FromHex(),
                _oxygenNotifier,
                16f, 55f, 2f, 0.2f,
                null,
                "hudui", "textures/hotbar/icons/bubbles.svg",
                _oxygenDisplayNotifier,
                20f);
            controller.AddBar("oxygen", Left, oxygenConfig, 0);
        }
        else if (!shouldShow && isShowing)
        {
            controller.RemoveBar("oxygen");
        }
    }

    private void ReadThirst()
    {
        EntityPlayer? player = _api?.World?.Player?.Entity;
        if (player is null) return;

        var thirstAttr = player.WatchedAttributes.GetTreeAttribute("thirst");
        if (thirstAttr is null) return;

        // Current and max come from the EntityBehaviorThirst behavior; the thirst tree lookup
        // above only decides whether to continue.
        var behavior = _api?.World?.Player?.Entity?.GetBehavior<EntityBehaviorThirst>();
        float? currentThirst = behavior?.CurrentThirst;
        float? maxThirst = behavior?.MaxThirst;
        if (!currentThirst.HasValue || !maxThirst.HasValue || maxThirst.Value <= 0) return;

        _currentThirst = currentThirst.Value;
        _maxThirst = maxThirst.Value;
        // The null-forgiving access holds because OnGameTick calls this only under the same
        // condition that created the notifier. Example: 750 of 1500 gives 0.5 and a display of
        // 7.5.
        _thirstNotifier!.Value = _currentThirst / _maxThirst;
        _thirstDisplayNotifier.Value = _currentThirst / 100f;
    }

    private void ReadTemporalStability()
    {
        // Returns before touching the stability notifiers, which do not exist when the feature is
        // off.
        if (!_temporalStabilityEnabled) return;

        EntityPlayer? player = _api?.World?.Player?.Entity;
        if (player is null) return;

        // A missing attribute reads as 1, fully stable; 0.65 becomes 0.65 for the bar and 65 for
        // the display.
        float stability = (float)player.WatchedAttributes.GetDouble("temporalStability", 1d);

        _stabilityNotifier.Value = stability;
        _stabilityDisplayNotifier.Value = stability * 100f;
    }

    private void ReadSaturation()
    {
        EntityPlayer? player = _api?.World?.Player?.Entity;
        if (player is null) return;

        var hungerAttr = player.WatchedAttributes.GetTreeAttribute("hunger");
        if (hungerAttr is null) return;

        float? currentSaturation = hungerAttr.TryGetFloat("currentsaturation");
        float? maxSaturation = hungerAttr.TryGetFloat("maxsaturation");
        if (!currentSaturation.HasValue || !maxSaturation.HasValue || maxSaturation.Value <= 0) return;

        _currentSaturation = currentSaturation.Value;
        _maxSaturation = maxSaturation.Value;
        // Example: 1200 of 1500 saturation gives 0.8 and a display of 12.
        _saturationNotifier.Value = _currentSaturation / _maxSaturation;
        _saturationDisplayNotifier.Value = _currentSaturation / 100f;
    }

    /// <summary>
    /// Adds the permanent bars once, and the health check stops a second registration. Health goes
    /// on the left; stability (when enabled), saturation and thirst (when hydrateordiedrate is
    /// enabled) go on the right.
    /// </summary>
    private void RegisterBars(ICoreClientAPI api)
    {
        this._api = api;

        if (EdgeBarController.Instance is null) return;
        if (EdgeBarController.Instance.HasBar("health")) return;

        // Tooltip builders read the current/max fields when invoked, so they reflect the latest
        // tick rather than the values at registration.
        var healthConfig = new EdgeBarConfig("#800e13".FromHex(), _healthNotifier, 16f, 55f, 2f, 0.2f,
            (_, _) => new BarTooltipContent(Lang.Get("hudui:tooltip-health"), _currentHp, _maxHp),
            "hudui", "textures/hotbar/icons/heart.svg", _healthDisplayNotifier,
            20f);
        EdgeBarController.Instance.AddBar("health", Left, healthConfig);

        if (_temporalStabilityEnabled && _stabilityNotifier is not null)
        {
            var stabilityConfig = new EdgeBarConfig("#72efdd".FromHex(), _stabilityNotifier, 16f, 55f, 2f, 0.2f,
                null,
                "hudui", "textures/hotbar/icons/cog.svg", _stabilityDisplayNotifier,
                20f);
            EdgeBarController.Instance.AddBar("temporalStability", Right, stabilityConfig);
        }

        var saturationConfig = new EdgeBarConfig("#80b918".FromHex(), _saturationNotifier, 16f, 55f, 2f, 0.2f,
            (_, _) => new BarTooltipContent(Lang.Get("hudui:tooltip-saturation"), _currentSaturation, _maxSaturation),
            "hudui", "textures/hotbar/icons/beef.svg", _saturationDisplayNotifier,
            20f);
        EdgeBarController.Instance.AddBar("saturation", Right, saturationConfig);

        if (IsHydrateInstalled(_api))
        {
            // Relies on the thirst notifier created under the same condition in StartClientSide.
            var thirstConfig = new EdgeBarConfig("#48cae4".FromHex(), _thirstNotifier!, 16f, 55f, 2f, 0.2f,
                (_, _) => new BarTooltipContent(Lang.Get("hudui:tooltip-thirst"), _currentThirst, _maxThirst),
                "hudui", "textures/hotbar/icons/droplets.svg", _thirstDisplayNotifier,
                20f);
            EdgeBarController.Instance.AddBar("thirst", Right, thirstConfig);
        }
    }

    /// <summary>
    /// Only this mod's Harmony patches are removed, by id; the null-conditional calls cover
    /// notifiers that were never created, such as stability when disabled.
    /// </summary>
    public override void Dispose()
    {
        _harmony?.UnpatchAll("gui.hud.patches");
        foreach (GuiDialog dialog in _dialogs)
        {
            dialog.TryClose();
            dialog.Dispose();
        }
        _healthNotifier?.Dispose();
        _healthDisplayNotifier?.Dispose();
        _saturationNotifier?.Dispose();
        _saturationDisplayNotifier?.Dispose();
        _oxygenNotifier?.Dispose();
        _oxygenDisplayNotifier?.Dispose();
        _stabilityNotifier?.Dispose();
        _stabilityDisplayNotifier?.Dispose();
        _thirstNotifier?.Dispose();
        _thirstDisplayNotifier?.Dispose();
        base.Dispose();
    }
}
