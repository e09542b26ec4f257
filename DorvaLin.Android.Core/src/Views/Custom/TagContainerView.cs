/*
 * Shows a sequence of strings as tag views inside a flexbox. Assigning Tags discards every child
 * and inflates one tag layout per string. SetTagColors stores two optional colours and repaints
 * the tags already shown, and the stored colours are also applied to tags created later. A null
 * colour skips that attribute, so a tag keeps whatever it already has.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Flexbox;

using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.TagContainerView")]
    public class TagContainerView : FlexboxLayout
    {
        private Color? _tagBackgroundColor = null;
        private Color? _tagForegroundColor = null;
        private IEnumerable<string> _tags = null;

        public IEnumerable<string> Tags
        {
            get => _tags;
            set
            {
                // The sequence is kept as given and enumerated twice by UpdateTags, once by Any
                // and once by the loop.
                _tags = value;
                UpdateTags();
            }
        }

        protected TagContainerView(System.IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer) { }

        public TagContainerView(Context context) : base(context) { }
        public TagContainerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TagContainerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        private void UpdateTags()
        {
            // Children are removed before the empty check, so null or an empty sequence clears the
            // view.
            this.RemoveAllViews();

            if (Tags == null || !Tags.Any())
            {
                return;
            }

            var inflater = LayoutInflater.From(Context);

            foreach (var tagText in Tags)
            {
                // Inflated with attachToRoot false so it gets this flexbox's layout params and is
                // added only once, by AddView below.
                var tagView = inflater?.Inflate(Resource.Layout.Widget_Field_Read_Tag, this, false);

                if (tagView == null)
                {
                    continue;
                }

                // Only a TextView root gets text and colours; any other root is still added,
                // blank.
                var tagTextView = tagView as TextView;

                if (tagTextView != null)
                {
                    tagTextView.Text = tagText;
                    UpdateTagColors(tagTextView);
                }

                this.AddView(tagView);
            }
        }

        public void SetTagColors(Color? tagBackgroundColor, Color? tagForegroundColor)
        {
            // The same pair as before returns without touching the children.
            if (_tagBackgroundColor == tagBackgroundColor && _tagForegroundColor == tagForegroundColor)
            {
                return;
            }

            _tagBackgroundColor = tagBackgroundColor;
            _tagForegroundColor = tagForegroundColor;

            UpdateColorsOfExistingTags();
        }

        private void UpdateColorsOfExistingTags()
        {
            var childCount = this.ChildCount;

            for (var i = 0; i < childCount; i++)
            {
                // Children that are not TextViews are skipped.
                var childView = this.GetChildAt(i) as TextView;

                if (childView == null)
                {
                    continue;
                }

                UpdateTagColors(childView);
            }
        }

        private void UpdateTagColors(TextView tagView)
        {
            if (_tagBackgroundColor != null)
            {
                tagView.SetBackgroundColor(_tagBackgroundColor.Value);
            }

            if (_tagForegroundColor != null)
            {
                tagView.SetTextColor(_tagForegroundColor.Value);
            }
        }
    }
}
