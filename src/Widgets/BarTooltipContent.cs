/*
 * Builds the tooltip body that HudModSystem's bar configs create: a small label line, then a row
 * with the current value, the maximum and a whole-number percentage. The percentage also picks the
 * color of the current value, so low levels stand out.
 */
using Gui.Rendering.Text;
using Gui.Widgets;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Layout;
using OpenTK.Mathematics;

namespace HudUI.Widgets;

internal class BarTooltipContent(string label, float currentValue, float maxValue) : StatelessWidget
{
    public string Label { get; } = label;
    public float CurrentValue { get; } = currentValue;
    public float MaxValue { get; } = maxValue;

    public override Widget Build(BuildContext context)
    {
        // The fraction is clamped to 0–1 and falls back to 0 when the maximum is zero or less,
        // which avoids dividing by zero. The shown current value is not clamped, so 25 of 20 shows
        // 25.0 next to 100%.
        float percent = MaxValue > 0
            ? System.Math.Clamp(CurrentValue / MaxValue, 0f, 1f)
            : 0f;
        // The cast truncates, so 0.996 becomes 99, not 100.
        int percentInt = (int)(percent * 100);

        // There are three bands: above 0.5, above 0.2, and the rest. Example: 6 of 20 is 0.3 and
        // gets the middle color; 4 of 20 is exactly 0.2, which is not above 0.2, so it gets the
        // last color.
        Vector4 percentColor = percent > 0.5f
            ? new Vector4(0.55f, 0.92f, 0.55f, 1f)
            : percent > 0.2f
                ? new Vector4(1f, 0.82f, 0.35f, 1f)
                : new Vector4(1f, 0.35f, 0.35f, 1f);

        // The label and the percentage share this color, and the max value uses a lighter grey so
        // the current value reads first.
        Vector4 labelColor = new Vector4(0.45f, 0.45f, 0.45f, 1f);
        Vector4 maxColor   = new Vector4(0.62f, 0.62f, 0.62f, 1f);

        return new ConstrainedBox(
            new LayoutConstraints(130, 160),
            new Column(
                5,
                mainAxisAlignment: MainAxisAlignment.Start,
                crossAxisAlignment: CrossAxisAlignment.Start,
                children: [
                    new Text(
                        Label,
                        new TextStyle
                        {
                            FontSize = 12,
                            Color = labelColor
                        }
                    ),
                    new Row(
                        5,
                        mainAxisAlignment: MainAxisAlignment.Start,
                        crossAxisAlignment: CrossAxisAlignment.Center,
                        children: [
                            new Text(
                                $"{CurrentValue:F1}",
                                new TextStyle
                                {
                                    FontSize = 14,
                                    Color = percentColor,
                                    Weight = FontWeight.Semibold
                                }
                            ),
                            new Text(
                                $"/ {MaxValue:F1}",
                                new TextStyle
                                {
                                    FontSize = 11,
                                    Color = maxColor
                                }
                            ),
                            new Text(
                                $"{percentInt}%",
                                new TextStyle
                                {
                                    FontSize = 10,
                                    Color = labelColor
                                }
                            )
                        ]
                    )
                ]
            )
        );
    }
}
