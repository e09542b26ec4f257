/*
 * Holds display options for a progress widget: optional width and height limits, plus horizontal
 * centering and an empty-value message that are both on by default, and a background color.
 */
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Progress
{
    public class ProgressConfiguration
    {
        public double? FixedWidth { get; set; }

        public double? MaxHeight { get; set; }

        public bool CenterHorizontal { get; set; } = true;

        public bool DisplayEmptyMessage { get; set; } = true;

        public Color BackgroundColor { get; set; } = Colors.ProgressWidgetBackgroundColor;
    }
}
