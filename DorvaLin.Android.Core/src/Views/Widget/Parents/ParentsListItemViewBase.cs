using System.Collections.Generic;

using Android.Content;
using Android.Views;
using DorvaLin.Android.Core.Views.Custom;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using Android.Util;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    public class ParentsListItemViewBase : TwoRowsListViewItem
    {
        #region private Member Variablen

        private int _indentWidth = 0;
        #endregion

        #region public Properties
        /// <summary>
        /// Override of the Base Element
        /// <para>Sets the disabled text color on the main text</para>
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;

                //Wenn Widget noch enabled ist, dann nichts ändern.
                if (Enabled) return;

                // Only disabling recolours; enabling again leaves the main text colour as it was.
                // Nothing happens if the row has no itemMainText view.
                FindViewById<TextView>(Resource.Id.itemMainText)?.SetTextColor(DorvaLin.Core.Base.Resource.Colors.FieldWidgetDisabledText.ToAndroidColor());
            }
        }

        /// <summary>
        /// Indent Width of the List Item
        /// </summary>
        public int IndentWidth
        {
            get { return _indentWidth; }
            set
            {
                _indentWidth = value;

                // The width is kept in points and converted to pixels; only the left padding
                // changes, so the other sides stay as they were.
                int x = this.Context.ConvertPointsToPixels(_indentWidth);
                SetPadding(x, this.PaddingTop, this.PaddingRight, this.PaddingBottom);
            }
        }


        #endregion

        #region Konstruktoren
        public ParentsListItemViewBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        #endregion
    }
}
