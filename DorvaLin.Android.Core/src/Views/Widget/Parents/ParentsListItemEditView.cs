/*
 * Row view for the editable parents list that marks mandatory rows by swapping its background. The
 * constructor remembers the background the view had right after base construction. IsMandatory
 * then switches between the MandatoryListWidgetItemBackground drawable and that remembered one.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    [Register("dorvaLin.android.core.views.widget.parents.ParentsListItemEditView")]
    public class ParentsListItemEditView : ParentsListItemViewBase
    {
        private readonly Drawable _originalBackground;

        private bool _isMandatory;
        public bool IsMandatory
        {
            get { return _isMandatory; }
            set
            {
                _isMandatory = value;
                if (_isMandatory)
                {
                    SetBackgroundResource(Resource.Drawable.MandatoryListWidgetItemBackground);
                }
                else
                {
                    // Restores the background captured in the constructor, so clearing the flag
                    // undoes the mandatory look.
                    Background = _originalBackground;
                }
            }
        }

        public ParentsListItemEditView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _originalBackground = Background;
        }
    }
}
