/*
 * Holds the data for one row of a list of grouped widget values: the value it stands for, caption,
 * value text, value color and visibility, an optional icon and a forward-navigation flag. All of
 * these are set once in the constructor and never change, Description is always null and every row
 * is selectable.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class GroupedValuesListItemViewModel : BaseViewModel, IListItemViewModel
    {
        /// <summary>
        /// Stored as given; this class only exposes it and does not read it.
        /// </summary>
        public IGroupedWidgetValue GroupedWidgetValue { get; }
        public string Caption { get; }
        public string Description => null;
        public ICrossImage Icon { get; }
        public bool Selectable => true;
        public bool NavigatesForward { get; }
        public string Value { get; }
        public Color ValueColor { get; }
        public bool ValueVisible { get; }

        /// <summary>
        /// By default the value is shown, there is no icon and the row navigates forward.
        /// </summary>
        public GroupedValuesListItemViewModel(
            IGroupedWidgetValue groupedWidgetValue,
            string caption,
            string value,
            Color valueColor,
            bool valueVisible = true,
            ICrossImage icon = null,
            bool navigatesForward = true )
        {
            GroupedWidgetValue = groupedWidgetValue;
            Caption = caption;
            Value = value;
            ValueColor = valueColor;
            ValueVisible = valueVisible;
            Icon = icon;
            NavigatesForward = navigatesForward;
        }
    }
}
