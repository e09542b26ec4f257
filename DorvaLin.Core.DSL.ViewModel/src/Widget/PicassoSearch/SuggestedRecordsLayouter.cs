/*
 * Grid layouter for the suggested-records blocks, using a minimum column width of 300 and a
 * non-fixed column count. The outer layout can force one full-width column. In that mode padding
 * and spacing become negative. Otherwise padding is zero and spacing is the standard form gap.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.PicassoSearch
{
    public class SuggestedRecordsLayouter : GridLayouter
    {
        private bool _forceSingleColumnMode;
        public bool ForceSingleColumnMode
        {
            get => _forceSingleColumnMode;
            set
            {
                // The setter recomputes padding and spacing on every assignment. Until the first
                // assignment, the grid's base defaults stay in effect.
                _forceSingleColumnMode = value;
                UpdateSpacingAndPadding();
            }
        }

        public SuggestedRecordsLayouter()
        {
            MinimumColumnWidth = 300;
            FixedColumns = false;
        }

        private void UpdateSpacingAndPadding()
        {
            if (ForceSingleColumnMode)
            {
                // because the list items have a top and bottom margin
                Padding = -Dimensions.FieldGroupPaddingLeft;
                Spacing = -Dimensions.FieldGroupPaddingTop;
            }
            else
            {
                Padding = 0;
                Spacing = Dimensions.FormStandardInsideSpace;
            }
        }

        protected override void DetermineColumns(double availableWidth, out int numColumns, out double columnSize)
        {
            if (ForceSingleColumnMode)
            {
                // A forced single column takes the whole available width and skips the grid's own
                // column calculation.
                numColumns = 1;
                columnSize = availableWidth;
            }
            else
            {
                base.DetermineColumns(availableWidth, out numColumns, out columnSize);
            }
        }
    }
}
