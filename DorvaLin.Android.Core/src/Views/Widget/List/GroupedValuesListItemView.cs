/*
 * A grouped-values row that stores a value color and, on every set, paints the listItemValueBox
 * background with it and picks a dark or light text color for that box by contrast.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing.Colors;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [Register("dorvaLin.android.core.views.widget.list.GroupedValuesListItemView")]
    public class GroupedValuesListItemView : BindingOwnerListViewItem
    {
        private Color _valueColor;
        public Color ValueColor
        {
            get => _valueColor;
            set
            {
                _valueColor = value;
                UpdateColors();
            }
        }

        public GroupedValuesListItemView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        private void UpdateColors()
        {
            //set value box background color and text color according to its contrast
            var valueTextView = FindViewById<TextView>(Resource.Id.listItemValueBox);

            // If the row holds no value box, the color is stored but not painted, and nothing
            // paints it later unless ValueColor is set again.
            if (valueTextView == null)
            {
                return;
            }

            valueTextView.SetBackgroundColor(ValueColor.ToAndroidColor());
            // Light text is kept only when its contrast ratio with the value color is at least
            // 1.5; for example, a ratio of 1.2 gives dark text, while 1.5 or 4.0 keeps light text.
            var valueBoxTextColor = ValueColor.GetContrastRatio(Colors.GroupedValuesListValueBoxLightTextColor) < 1.5
                ? Colors.GroupedValuesListValueBoxDarkTextColor
                : Colors.GroupedValuesListValueBoxLightTextColor;

            valueTextView.SetTextColor(valueBoxTextColor.ToAndroidColor());
        }
    }
}
