using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.Field.DateTimes
{
    public partial class DateTimeFieldEditView
    {
        /// <summary>
        /// Arranges the date and time for the width: side by side, sharing it, in DateTimeFieldContainer where the width
        /// is larger than the date time field minimum; else one below the other above that container.
        /// </summary>
        private void DrawProperly(int width)
        {
            if (DateTimeFieldContainer == null || !(DateTimeFieldContainer.Parent is ViewGroup stackingParent))
            {
                return;
            }

            var sideBySide = IsNewWidthLargerThanDateTimeFieldMinimum(width);
            if (sideBySide)
            {
                DateTimeFieldContainer.Orientation = Orientation.Horizontal;
            }

            foreach (var container in new FieldValueAndLabelContainer[] { DateValueLabelContainerView, TimeValueLabelContainerView })
            {
                if (container == null)
                {
                    continue;
                }

                var target = sideBySide ? DateTimeFieldContainer : stackingParent;
                if (container.Parent == target)
                {
                    continue;
                }

                (container.Parent as ViewGroup)?.RemoveView(container);
                if (sideBySide)
                {
                    DateTimeFieldContainer.AddView(container, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f));
                }
                else
                {
                    // Date first, then time, both above the (then empty) side-by-side container.
                    stackingParent.AddView(container, stackingParent.IndexOfChild(DateTimeFieldContainer),
                        new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                }
            }
        }
    }
}
