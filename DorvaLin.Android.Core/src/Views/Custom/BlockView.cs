/*
 * Lays out a vertical block whose first child is a caption row and whose second, if set, is a
 * content view supplied by subclasses through SetContentView. The caption row is hidden whenever
 * it has nothing to show, and this is recomputed on each change to Caption or ActionVisible. Taps
 * on the caption and on the action button run CaptionTapCommand and ActionCommand. Disabled is
 * carried over to whatever content view is current.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Custom
{
    /// <summary>
    /// A block of a form: a caption row (the caption and an action button) above one content view. The block style
    /// sets the padding and the background: Box shows the content style (its background and ContentStylePadding),
    /// Inline adds neither. The "BlockActionButton" binding fills the action button from an action button view model.
    /// </summary>
    public class BlockView : LinearLayout
    {
        private readonly LinearLayout _captionRow;
        private readonly TextView _captionView;
        private readonly ImageView _actionButton;
        private View _contentView;
        private BlockStyle _blockStyle;
        private bool _disabled;
        private bool _actionVisible;
        private ICrossImage _actionIcon;

        public BlockView(Context context)
            : this(context, null, 0)
        {
        }

        public BlockView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Orientation = Orientation.Vertical;

            // Starts hidden; UpdateCaptionRow shows it once a caption or the action button
            // appears.
            _captionRow = new LinearLayout(context) { Orientation = Orientation.Horizontal, Visibility = ViewStates.Gone };
            _captionView = new TextView(context);
            _captionView.SetTextColor(Colors.BlockCaptionTextColor.ToAndroidColor());
            _captionView.Click += OnCaptionClick;
            // Zero width with weight 1 gives the caption all the width left over, so the action
            // button sits at the row's right end.
            _captionRow.AddView(_captionView, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f));

            // The button is square: one point size, converted to pixels, is used for both sides.
            var actionSize = context.ConvertPointsToPixels(Dimensions.BlockCaptionDropdownSize);
            _actionButton = new ImageView(context) { Visibility = ViewStates.Gone };
            _actionButton.Click += OnActionButtonClick;
            _captionRow.AddView(_actionButton, new LinearLayout.LayoutParams(actionSize, actionSize));

            var captionRowParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            captionRowParameters.BottomMargin = context.ConvertPointsToPixels(Dimensions.BlockCaptionMargin.Bottom);
            // Added before any content, so the caption row stays the first child and
            // SetContentView always appends below it.
            AddView(_captionRow, captionRowParameters);

            // Runs while _blockStyle still holds its default value. It may call the virtual
            // ContentStylePadding before any subclass constructor body has run, so an override
            // must not rely on fields set there.
            ApplyBlockStyle();
        }

        /// <summary>
        /// Padding of the Box style; field groups use their own.
        /// </summary>
        protected virtual CrossThickness ContentStylePadding => Dimensions.BlockContentStylePadding;

        public string Caption
        {
            get { return _captionView.Text; }
            set
            {
                _captionView.Text = value ?? string.Empty;
                // Visibility follows the value passed, so null and the empty string both hide the
                // caption.
                _captionView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
                UpdateCaptionRow();
            }
        }

        public BlockStyle BlockStyle
        {
            get { return _blockStyle; }
            set
            {
                _blockStyle = value;
                ApplyBlockStyle();
            }
        }

        /// <summary>
        /// A disabled block disables its content view.
        /// </summary>
        public bool Disabled
        {
            get { return _disabled; }
            set
            {
                _disabled = value;
                // Before any content exists, the flag is only stored; SetContentView applies it
                // later.
                if (_contentView != null)
                    _contentView.Enabled = !value;
            }
        }

        public ICommand ActionCommand { get; set; }

        /// <summary>
        /// Run when the caption is tapped (EmbeddedListView: the list's section selection).
        /// </summary>
        public ICommand CaptionTapCommand { get; set; }

        public ICrossImage ActionIcon
        {
            get { return _actionIcon; }
            set
            {
                _actionIcon = value;
                // A null icon clears the button's image but leaves its visibility to
                // ActionVisible.
                if (value == null)
                    _actionButton.SetImageDrawable(null);
                else
                    value.SetToImageView(_actionButton);
            }
        }

        public bool ActionVisible
        {
            get { return _actionVisible; }
            set
            {
                _actionVisible = value;
                _actionButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                UpdateCaptionRow();
            }
        }

        /// <summary>
        /// Places the view below the caption row, in place of the previous content.
        /// </summary>
        protected void SetContentView(View view)
        {
            // Only one content view is kept; passing null just removes the current one.
            if (_contentView != null)
                RemoveView(_contentView);

            _contentView = view;
            if (view == null)
                return;

            view.Enabled = !_disabled;
            AddView(view, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
        }

        private void ApplyBlockStyle()
        {
            // Every style other than Box gets a transparent background and the default padding.
            if (_blockStyle == BlockStyle.Box)
            {
                SetBackgroundColor(Colors.BlockContentStyleBackground.ToAndroidColor());
                this.SetPadding(ContentStylePadding);
            }
            else
            {
                SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                this.SetPadding(Dimensions.BlockDefaultStylePadding);
            }
        }

        private void UpdateCaptionRow()
        {
            // Example: caption "" with the action hidden gives Gone; caption "Notes" or a visible
            // action gives Visible.
            _captionRow.Visibility = string.IsNullOrEmpty(_captionView.Text) && !_actionVisible ? ViewStates.Gone : ViewStates.Visible;
        }

        private void OnCaptionClick(object sender, EventArgs eventArgs)
        {
            var command = CaptionTapCommand;
            // A missing command, or one whose CanExecute(null) is false, makes the tap do nothing.
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        private void OnActionButtonClick(object sender, EventArgs eventArgs)
        {
            // Same rule as the caption tap, applied to the action button.
            var command = ActionCommand;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }
    }
}
