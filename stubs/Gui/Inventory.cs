/*
 * Stand-in for the Gui framework's inventory widgets (Gui.Widgets.Inventory): a slot controller
 * that notifies when a watched slot changes, a flat slot that shows its slot's current stack, and
 * item stack displays that hold their stacks; nothing is rendered.
 */
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace Gui.Widgets.Inventory;

public class ItemSlotStyle
{
    public Vector4 BackgroundColor { get; init; }
    public Vector4 BorderColor { get; init; }
    public float Size { get; init; } = 48f;
    public EdgeInsets Padding { get; init; }
}

public class SlotController(ICoreClientAPI capi) : ChangeNotifier
{
    private readonly List<IInventory> _watched = [];

    public void WatchInventory(IInventory inventory)
    {
        inventory.SlotModified += OnSlotModified;
        _watched.Add(inventory);
    }

    private void OnSlotModified(int slotId) => NotifyListeners();

    public override void Dispose()
    {
        foreach (IInventory inventory in _watched) inventory.SlotModified -= OnSlotModified;
        base.Dispose();
    }
}

/// <summary>Shows the slot's current stack, rebuilt when the controller reports a change.</summary>
public class FlatItemSlot(ItemSlot slot, SlotController controller, ItemSlotStyle style, Key? key = null)
    : StatefulWidget(key)
{
    public ItemSlot Slot { get; } = slot;
    public SlotController Controller { get; } = controller;
    public ItemSlotStyle Style { get; } = style;

    public override State CreateState() => new FlatItemSlotState();
}

internal class FlatItemSlotState : State<FlatItemSlot>
{
    public override void InitState() => Widget.Controller.AddListener(OnSlotChanged);

    private void OnSlotChanged() => SetState(() => { });

    public override Widget Build(BuildContext context) =>
        Widget.Slot.Itemstack is { } stack
            ? new ItemStackDisplay(stack, Widget.Style.Size, Widget.Style.Size, (int)Widget.Style.Size)
            : new SizedBox(Widget.Style.Size, Widget.Style.Size);

    public override void Dispose() => Widget.Controller.RemoveListener(OnSlotChanged);
}

public class ItemStackDisplay(ItemStack stack, float width = 48f, float height = 48f, int renderSize = 48, Key? key = null)
    : Widget(key)
{
    public ItemStack Stack { get; } = stack;
    public float Width { get; } = width;
    public float Height { get; } = height;
    public int RenderSize { get; } = renderSize;

    internal override string Describe() => $"{Stack.GetName()} x{Stack.StackSize}";
}

public class ItemStackSlideshow(ItemStack[] stacks, float iconSize = 32f, Key? key = null) : Widget(key)
{
    public ItemStack[] Stacks { get; } = stacks;
    public float IconSize { get; } = iconSize;

    internal override string Describe() => string.Join(" / ", Stacks.Select(s => s.GetName()));
}
