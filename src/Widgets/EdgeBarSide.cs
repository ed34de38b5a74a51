/*
 * Names the two sides, left and right, an edge bar can take.
 */
using OpenTK.Mathematics;
using Gui.Core.Layout;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using Gui.Rendering;

namespace HudUI.Widgets
{
    public enum EdgeBarSide { Left, Right }
}
