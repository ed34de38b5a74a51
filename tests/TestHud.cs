/*
 * The tests' one helper: a fresh stand-in client with a player and the mod's asset folder, the mod
 * started on it the way the example does, and ways to run the clock and read the open HUD trees.
 * The mod keeps static state, so the tests run one at a time.
 */
using Gui;
using Gui.Widgets.Framework;
using Vintagestory.API.Client;
using Vintagestory.Client.NoObf;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HudUI.Tests;

internal sealed class TestHud : IDisposable
{
    private readonly string _configFolder = Directory.CreateTempSubdirectory("hudui").FullName;

    /// <param name="hydrate">Whether hydrateordiedrate is enabled.</param>
    /// <param name="hudConfigJson">The content of ModConfig/hudui.json, or null for no file.</param>
    /// <param name="beforeStart">Runs on the client before the mod starts, e.g. to set world config.</param>
    /// <param name="playerReady">Whether the player is marked ready after the start.</param>
    public TestHud(bool hydrate = false, string? hudConfigJson = null, Action<ClientMain>? beforeStart = null,
        bool playerReady = true)
    {
        if (hudConfigJson is not null) File.WriteAllText(Path.Combine(_configFolder, "hudui.json"), hudConfigJson);
        Client = new ClientMain([AppContext.BaseDirectory], _configFolder, hydrate ? ["hydrateordiedrate"] : []);
        beforeStart?.Invoke(Client);
        Mod.StartClientSide(Client.Api);
        if (playerReady) Client.MarkPlayerReady();
    }

    public ClientMain Client { get; }
    public HudModSystem Mod { get; } = new();
    public ClientPlayer Player => Client.ClientPlayer;

    /// <summary>Advances the clock in 20 ms steps, with a frame after each.</summary>
    public void Run(int milliseconds)
    {
        for (int t = 0; t < milliseconds; t += 20)
        {
            Client.AdvanceTime(20);
            Client.RenderFrame(0.02f);
        }
    }

    public T Dialog<T>() where T : GuiDialog => Client.Api.Gui.OpenedGuis.OfType<T>().Single();

    /// <summary>Every widget mounted in the dialog's tree, depth first.</summary>
    public static IEnumerable<Widget> Widgets(GuiBase dialog) => Walk(dialog.RootElement!);

    private static IEnumerable<Widget> Walk(Element element) =>
        element.Children.SelectMany(Walk).Prepend(element.Widget);

    public void Dispose()
    {
        Mod.Dispose();
        Directory.Delete(_configFolder, true);
    }
}
