/*
 * Stand-in for the Gui framework's layout core (Gui.Core.Layout).
 */
namespace Gui.Core.Layout;

public enum MainAxisSize { Min, Max }
