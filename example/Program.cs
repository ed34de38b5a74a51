/*
 * Plays the game's part for the mod: makes the stand-in client with a player, items, a targeted
 * block and the mod's asset folder, enables hydrateordiedrate, starts HudModSystem as the game
 * does, marks the player ready, runs a few seconds of ticks and frames, presses the
 * block-interaction-help hotkey, and prints the bars and each open HUD dialog's widget tree.
 */
using System.Globalization;
using Gui;
using HudUI;
using HudUI.Widgets;
using HydrateOrDiedrate;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.Client;
using Vintagestory.Client.NoObf;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// The mod's folder: HudUI.dll with modinfo.json and assets/ beside it.
string modFolder = AppContext.BaseDirectory;
var client = new ClientMain([modFolder], Path.Combine(modFolder, "ModConfig"), "hydrateordiedrate");
ClientPlayer player = client.ClientPlayer;

var attributes = player.Entity.WatchedAttributes;
attributes.GetOrAddTreeAttribute("health").SetFloat("currenthealth", 12);
attributes.GetOrAddTreeAttribute("health").SetFloat("maxhealth", 15);
attributes.GetOrAddTreeAttribute("hunger").SetFloat("currentsaturation", 1200);
attributes.GetOrAddTreeAttribute("hunger").SetFloat("maxsaturation", 1500);
attributes.GetOrAddTreeAttribute("oxygen").SetFloat("currentoxygen", 3000);
attributes.GetOrAddTreeAttribute("oxygen").SetFloat("maxoxygen", 10000);
attributes.SetDouble("temporalStability", 0.65);
player.Entity.AddBehavior(new EntityBehaviorThirst(player.Entity) { CurrentThirst = 750, MaxThirst = 1500 });

var pickaxe = new CollectibleObject(1, "Copper pickaxe")
{
    HeldInteractionHelp = [new WorldInteraction { ActionLangCode = "Break", MouseButton = EnumMouseButton.Left }],
    HeldSounds = new HeldSounds { Equip = new SoundAttributes(new AssetLocation("sounds/tool/equip")) },
};
var hotbar = player.InventoryManager.GetHotbarInventory();
hotbar[0]!.Itemstack = new ItemStack(pickaxe);
hotbar[1]!.Itemstack = new ItemStack(new CollectibleObject(2, "Torch"), 12);
player.InventoryManager.GetOwnInventory("backpack")[0]!.Itemstack = new ItemStack(new CollectibleObject(3, "Bread"), 4);

// A chest 5 blocks ahead of the player's eyes.
var chest = new Block(10, "Chest")
{
    PlacedInfo = "Contents: empty",
    PlacedInteractionHelp =
    [
        new WorldInteraction { ActionLangCode = "Open", MouseButton = EnumMouseButton.Right },
        new WorldInteraction { ActionLangCode = "Pick up", HotKeyCode = "fliphandslots", MouseButton = EnumMouseButton.Right },
    ],
};
client.BlockAccessor.SetBlock(chest, new BlockPos(0, 1, 5));
player.Entity.Pos.X = 0.5;
player.Entity.Pos.Y = 0.2;
player.Entity.Pos.Z = 0.5;
player.CurrentBlockSelection = new BlockSelection(new BlockPos(0, 1, 5), BlockFacing.NORTH);

var mod = new HudModSystem();
mod.StartClientSide(client.Api);
client.MarkPlayerReady();

void Run(int milliseconds)
{
    for (int t = 0; t < milliseconds; t += 20)
    {
        client.AdvanceTime(20);
        client.RenderFrame(0.02f);
    }
}

Run(2000);
player.InventoryManager.ActiveHotbarSlotNumber = 1;
Run(1000);
ScreenManager.hotkeyManager.TriggerHotKey("blockinteractionhelp");
Run(100);
Console.WriteLine($"Block interaction help after the hotkey: {(ClientSettings.ShowBlockInteractionHelp ? "shown" : "hidden")}");

Console.WriteLine("\nBars:");
foreach (string id in new[] { "health", "oxygen", "temporalStability", "saturation", "thirst" })
    if (EdgeBarController.Instance!.TryGetBar(id, out EdgeBarSide side, out EdgeBarConfig? config))
        Console.WriteLine($"  {id,-18} {side,-5} fill {config!.ValueSource.Value:0.###}  number {config.DisplayValueSource?.Value:0.#}");

foreach (GuiDialog dialog in client.Api.Gui.OpenedGuis.Where(d => d.DialogType == EnumDialogType.HUD))
{
    Console.WriteLine($"\n{dialog.GetType().Name}");
    if (dialog is GuiBase gui)
        Console.Write($"  at ({gui.WindowPos.X:0}, {gui.WindowPos.Y:0}), {gui.FramesDrawn} frames drawn\n{gui.DumpTree()}");
}

mod.Dispose();
