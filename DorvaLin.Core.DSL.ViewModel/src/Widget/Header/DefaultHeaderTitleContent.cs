/*
 * Holds the measured title width and the minimum width the header layout reserves for the title,
 * raising a property change when MinWidth is set.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class DefaultHeaderTitleContent : BaseViewModel, IDefaultHeaderTitleContent
    {
        private double _minWidth;

        public double TextWidth { get; set; }

        public double MinWidth
        {
            get
            {
                return _minWidth;
            }
            set
            {
                _minWidth = value;
                OnPropertyChanged(nameof(MinWidth));
            }
        }

        public void SetView(IDefaultHeaderItemView itemView)
        {
            TextWidth = itemView.Measure();
            // The reserved width is the text width capped at the default title minimum; with a cap
            // of 120, text of 80 reserves 80 and text of 200 reserves 120.
            MinWidth = Math.Min(TextWidth, Dimensions.DefaultHeaderMinTitleWidth);
        }
    }
}
