/*
 * Builds one horizontal row widget from a ResolvedInteraction. Build calls four helpers in a fixed
 * order, and each appends widgets to one shared child list, so the row reads: item slot, keyboard
 * badges, mouse badges, action text. Before adding a plus sign, each badge helper checks whether
 * the list already has children, so where separators fall depends on what the earlier helpers
 * appended. The row keeps nothing beyond the values passed to its constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK.Mathematics;
using Vintagestory.API.Common;
using Gui.Core.Layout;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using Gui.Widgets.Inventory;
using Gui.Widgets.Painting;
using Gui.Rendering;
using Gui.Rendering.Text;
using SkiaSharp;

namespace HudUI.Widgets
{
    /// <summary>
    /// One key combination; Ctrl and Shift each become their own badge, placed before the KeyName
    /// badge.
    /// </summary>
    internal struct ResolvedHotkey
    {
        public bool Ctrl;
        public bool Shift;
        public string? KeyName; // null for mouse-button-only hotkeys
        public bool IsMouseButton;
        public int MouseButtonIndex; // 0=left, 2=right
    }

    /// <summary>
    /// Hotkeys must be non-null, because both badge helpers enumerate it with foreach.
    /// </summary>
    internal struct ResolvedInteraction
    {
        public ItemStack[]? Stacks;
        public bool RequireFreeHand;
        public List<ResolvedHotkey> Hotkeys;
        public EnumMouseButton? MouseButton; // Left or Right, if applicable
        public string ActionText;
    }

    internal class WorldInteractionRow : StatelessWidget
    {
        /// <summary>
        /// Colours are RGBA components in the 0–1 range, and the badge fill is black at partial
        /// alpha.
        /// </summary>
        private static readonly Vector4 BadgeBg = new Vector4(0.0f, 0.0f, 0.0f, 0.425f);
        private static readonly Vector4 BadgeBorder = new Vector4(1.0f, 1.0f, 1.0f, 0.13f);
        private static readonly Vector4 BadgeText = new Vector4(1.0f, 1.0f, 1.0f, 0.65f);
        private static readonly Vector4 MouseBorder = new Vector4(1.0f, 0.784f, 0.235f, 0.17f);
        private static readonly Vector4 MouseColor = new Vector4(1.0f, 0.784f, 0.235f, 0.68f);
        private static readonly Vector4 ActionColor = new Vector4(1.0f, 1.0f, 1.0f, 0.65f);
        private static readonly Vector4 SepColor = new Vector4(1.0f, 1.0f, 1.0f, 0.3f);

        public ResolvedInteraction Interaction { get; }
        public int CycleIndex { get; }

        public WorldInteractionRow(ResolvedInteraction interaction, int cycleIndex, Key? key = null)
            : base(key)
        {
            Interaction = interaction;
            CycleIndex = cycleIndex;
        }

        public override Widget Build(BuildContext context)
        {
            // The helper order below fixes the visual order, and moving a helper also moves the
            // plus signs, because each separator check looks at the children already in this list.
            var children = new List<Widget>();

            // 1. Item Icon
            AddItemIcon(children);

            // 2. Hotkeys
            AddHotkeyBadges(children);

            // 3. Mouse Button
            AddMouseButton(children);

            // 4. Action Text
            AddActionText(children);

            // Min main-axis size makes the row only as wide as its children, with 4 units between
            // each pair.
            return new Row(
                spacing: 4,
                mainAxisAlignment: MainAxisAlignment.Start,
                crossAxisAlignment: CrossAxisAlignment.Center,
                mainAxisSize: MainAxisSize.Min,
                children: children);
        }

        /// <summary>
        /// A slot appears when stacks are present or a free hand is required; with neither, nothing
        /// is added, and the first badge then gets no leading plus.
        /// </summary>
        private void AddItemIcon(List<Widget> children)
        {
            var hasStacks = Interaction.Stacks != null && Interaction.Stacks.Length > 0;

            if (!hasStacks && !Interaction.RequireFreeHand)
                return;

            // In the free-hand case, an empty SizedBox inside the bordered 40x40 box draws a blank
            // slot.
            Widget content = hasStacks
                ? new ItemStackSlideshow(
                    Interaction.Stacks!,
                    iconSize: 40f)
                : new SizedBox();

            children.Add(
                new Container(new BoxStyle
                {
                    Width = 40f,
                    Height = 40f,
                    BorderThickness = 1f,
                    BorderColor = BadgeBorder,
                    CornerRadius = new Vector4(2f),
                    Color = BadgeBg,
                },
                child: content));
        }

        private void AddHotkeyBadges(List<Widget> children)
        {
            // For Ctrl+Shift+F after an item slot the result is slot + Ctrl + Shift + F; with no
            // slot the leading plus is dropped because the list starts empty.
            foreach (var hotkey in Interaction.Hotkeys)
            {
                // Skipping these here puts every mouse badge after all keyboard badges, whatever
                // their position in the list.
                if (hotkey.IsMouseButton)
                    continue; // handled separately

                if (hotkey.Ctrl)
                {
                    if (children.Count > 0) AddPlusSeparator(children);
                    children.Add(BuildKeyBadge("Ctrl"));
                }
                if (hotkey.Shift)
                {
                    if (children.Count > 0) AddPlusSeparator(children);
                    children.Add(BuildKeyBadge("Shift"));
                }
                // A null or empty KeyName adds no badge, so a modifier-only entry shows just Ctrl
                // and/or Shift.
                if (!string.IsNullOrEmpty(hotkey.KeyName))
                {
                    if (children.Count > 0) AddPlusSeparator(children);
                    children.Add(BuildKeyBadge(hotkey.KeyName));
                }
            }
        }

        /// <summary>
        /// Mouse badges from hotkeys and from MouseButton are both added, so an interaction that
        /// sets both shows two mouse badges.
        /// </summary>
        private void AddMouseButton(List<Widget> children)
        {
            // Check hotkeys for mouse buttons first
            foreach (var hotkey in Interaction.Hotkeys)
            {
                if (hotkey.IsMouseButton)
                {
                    if (children.Count > 0) AddPlusSeparator(children);
                    children.Add(BuildMouseBadge(hotkey.MouseButtonIndex));
                }
            }

            // Then the top-level MouseButton property
            if (Interaction.MouseButton == EnumMouseButton.Left)
            {
                // Left maps to index 0 and Right to 2, the same convention as MouseButtonIndex;
                // null or any other button adds nothing.
                if (children.Count > 0) AddPlusSeparator(children);
                children.Add(BuildMouseBadge(0));
            }
            else if (Interaction.MouseButton == EnumMouseButton.Right)
            {
                if (children.Count > 0) AddPlusSeparator(children);
                children.Add(BuildMouseBadge(2));
            }
        }

        /// <summary>
        /// The action text always comes last and gets no plus sign before it, so only the row
        /// spacing separates it from the last badge.
        /// </summary>
        private void AddActionText(List<Widget> children)
        {
            children.Add(new Gui.Widgets.Basic.Text(Interaction.ActionText,
                new TextStyle { FontSize = 16f, Color = ActionColor }));
        }

        private static Widget BuildKeyBadge(string label)
        {
            return new Container(new BoxStyle
            {
                Color = BadgeBg,
                BorderThickness = 1f,
                BorderColor = BadgeBorder,
                CornerRadius = new Vector4(2f),
                Padding = EdgeInsets.Symmetric(vertical: 2f, horizontal: 4f),
            },
            child: new Gui.Widgets.Basic.Text(label, new TextStyle { FontSize = 14f, Color = BadgeText }));
        }

        private static Widget BuildMouseBadge(int buttonIndex)
        {
            // Indices other than 0 and 2 fall back to the generic mouse icon.
            var iconPath = buttonIndex == 0 ? "mouse-left" : buttonIndex == 2 ? "mouse-right" : "mouse";
            return new Container(new BoxStyle
            {
                Color = BadgeBg,
                BorderThickness = 1f,
                BorderColor = MouseBorder,
                CornerRadius = new Vector4(2f),
                Padding = EdgeInsets.All(3f),
            },
            child: new Icon("gui", $"textures/icons/{iconPath}.svg", iconSize: 22f, color: MouseColor));
        }

        private static void AddPlusSeparator(List<Widget> children)
        {
            children.Add(new Gui.Widgets.Basic.Text("+", new TextStyle { FontSize = 11f, Color = SepColor }));
        }
    }
}
