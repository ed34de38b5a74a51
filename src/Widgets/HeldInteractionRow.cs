/*
 * Builds one pill-shaped row that describes a single action of the held item. The row holds an
 * optional 48-pixel item icon, badges for keyboard modifiers and keys, mouse-button badges, and
 * then the action text. Build runs the Add methods in a fixed order, and each one only appends to
 * a shared list. Separators therefore depend on what the earlier methods already added. CycleIndex
 * selects which of several candidate stacks the icon shows, so a caller can rotate the icon by
 * passing a growing index.
 */
using System.Collections.Generic;
using Gui.Core.Layout;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using OpenTK.Mathematics;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace HudUI.Widgets;

internal class HeldInteractionRow : StatelessWidget
{
    public HeldInteractionRow(ResolvedInteraction interaction, int cycleIndex, Key? key = null)
        : base(key)
    {
        Interaction = interaction;
        CycleIndex = cycleIndex;
    }

    public ResolvedInteraction Interaction { get; }
    public int CycleIndex { get; }

    /// <summary>
    /// Colors are RGBA values from 0 to 1. Keyboard badges are white at low alpha, and the three
    /// mouse colors share one tint with rising alpha for fill, border and icon.
    /// </summary>
    private static readonly Vector4 BadgeBg = new(1f, 1f, 1f, 0.10f);
    private static readonly Vector4 BadgeBorder = new(1f, 1f, 1f, 0.15f);
    private static readonly Vector4 BadgeText = new(1f, 1f, 1f, 0.85f);
    private static readonly Vector4 MouseBg = new(1f, 0.784f, 0.235f, 0.12f);
    private static readonly Vector4 MouseBorder = new(1f, 0.784f, 0.235f, 0.25f);
    private static readonly Vector4 MouseColor = new(1f, 0.784f, 0.235f, 0.9f);
    private static readonly Vector4 ActionColor = new(1f, 1f, 1f, 0.7f);
    private static readonly Vector4 SepColor = new(1f, 1f, 1f, 0.25f);

    /// <summary>
    /// The order of the Add calls is the visual order from left to right. It also decides where "+"
    /// separators appear, because each method checks whether children is already non-empty.
    /// </summary>
    public override Widget Build(BuildContext context)
    {
        var children = new List<Widget>();

        // Item icon
        AddItemIcon(children);

        // Hotkey badges (Ctrl / Shift / F etc.)
        AddHotkeyBadges(children);

        // Mouse button badge
        AddMouseButton(children);

        // Action text
        AddActionText(children);

        // The outer box is translucent black with rounded corners. Its Row uses MainAxisSize.Min,
        // so it shrinks to fit its children.
        return new Container(
            new BoxStyle
            {
                Color = new Vector4(0f, 0f, 0f, 0.55f),
                BorderThickness = 1f,
                BorderColor = new Vector4(1f, 1f, 1f, 0.08f),
                CornerRadius = new Vector4(8f),
                Padding = new EdgeInsets(8f, 4f, 8f, 4f),
            },
            child: new Row(
                spacing: 6f,
                mainAxisAlignment: MainAxisAlignment.Start,
                crossAxisAlignment: CrossAxisAlignment.Center,
                mainAxisSize: MainAxisSize.Min,
                children));
    }

    private void AddItemIcon(List<Widget> children)
    {
        var items = Interaction.Stacks;
        // A null Stacks array and an empty one both count as having no item.
        bool hasItem = items is { Length: > 0 };
        // With no stacks and no free-hand requirement, the row has no icon cell. With a free-hand
        // requirement, an empty 48x48 cell keeps the framed slot visible.
        if (!hasItem && !Interaction.RequireFreeHand) return;

        Widget content;
        if (!hasItem)
        {
            content = new SizedBox(48f, 48f);
        }
        else
        {
            content = new ItemStackDisplay(
                items![CycleIndex % items.Length],
                width: 48f,
                height: 48f,
                renderSize: 48);
        }

        children.Add(new Container(
            new BoxStyle
            {
                Width = 48f, Height = 48f,
                BorderThickness = 1f,
                BorderColor = BadgeBorder,
                CornerRadius = new Vector4(3f),
                Color = new Vector4(0f, 0f, 0f, 0.35f),
            },
            child: content));
    }

    private void AddHotkeyBadges(List<Widget> children)
    {
        foreach (var hk in Interaction.Hotkeys)
        {
            // Mouse-button hotkeys are skipped here and drawn by AddMouseButton, so keyboard
            // badges always come first.
            if (hk.IsMouseButton) continue;

            // A "+" is placed only when something precedes the badge, and the icon counts. With no
            // icon, a Ctrl+F hotkey yields Ctrl, +, F.
            if (hk.Ctrl)
            {
                if (children.Count > 0) AddPlusSeparator(children);
                children.Add(BuildKeyBadge("Ctrl"));
            }
            if (hk.Shift)
            {
                if (children.Count > 0) AddPlusSeparator(children);
                children.Add(BuildKeyBadge("Shift"));
            }
            if (!string.IsNullOrEmpty(hk.KeyName))
            {
                if (children.Count > 0) AddPlusSeparator(children);
                children.Add(BuildKeyBadge(hk.KeyName!));
            }
        }
    }

    private void AddMouseButton(List<Widget> children)
    {
        // Hotkey-level mouse button
        foreach (var hk in Interaction.Hotkeys)
        {
            if (hk.IsMouseButton)
            {
                if (children.Count > 0) AddPlusSeparator(children);
                // The raw MouseButtonIndex is passed through. BuildMouseBadge shows specific icons
                // only for 0 and 2.
                children.Add(BuildMouseBadge(hk.MouseButtonIndex));
            }
        }

        // Explicit mouse button
        if (Interaction.MouseButton.HasValue)
        {
            // Left maps to index 0 and Right to index 2, matching the asset choice in
            // BuildMouseBadge. Any other enum value adds nothing.
            switch (Interaction.MouseButton.Value)
            {
                case EnumMouseButton.Left:
                    if (children.Count > 0) AddPlusSeparator(children);
                    children.Add(BuildMouseBadge(0));
                    break;
                case EnumMouseButton.Right:
                    if (children.Count > 0) AddPlusSeparator(children);
                    children.Add(BuildMouseBadge(2));
                    break;
                // Other buttons: skip badge, still show action text
            }
        }
    }

    private void AddActionText(List<Widget> children)
    {
        // The action text is always appended last, so a row is never empty even when it has no
        // icon or badges.
        children.Add(new Text(
            Interaction.ActionText,
            new TextStyle { FontSize = 12, Color = ActionColor }));
    }

    // -- Badge builders --

    private static Widget BuildKeyBadge(string label)
    {
        return new Container(
            new BoxStyle
            {
                Color = BadgeBg,
                BorderThickness = 1f,
                BorderColor = BadgeBorder,
                CornerRadius = new Vector4(4f),
                Padding = new EdgeInsets(6f, 4f, 6f, 4f),
            },
            child: new Text(label, new TextStyle
            {
                FontSize = 11,
                Color = BadgeText,
            }));
    }

    private static Widget BuildMouseBadge(int buttonIndex)
    {
        // Index 0 gets the left-button icon, 2 gets the right-button icon, and any other index
        // falls back to the generic mouse icon.
        string asset = buttonIndex switch
        {
            0 => "mouse-left",
            2 => "mouse-right",
            _ => "mouse",
        };

        return new Container(
            new BoxStyle
            {
                Color = MouseBg,
                BorderThickness = 1f,
                BorderColor = MouseBorder,
                CornerRadius = new Vector4(4f),
                Padding = EdgeInsets.All(2f),
            },
            child: new Icon("gui", $"textures/icons/{asset}.svg", 18f, MouseColor));
    }

    private static void AddPlusSeparator(List<Widget> children)
    {
        children.Add(new Text("+", new TextStyle
        {
            FontSize = 10,
            Color = SepColor,
        }));
    }
}
