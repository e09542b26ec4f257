/*
 * Displays a message banner: an optional icon, an optional title, the message text and a dismiss
 * icon, laid out horizontally from an inflated layout. Setting Level picks both the icon and the
 * background colour for info, warn and error; any other level clears the icon and uses the
 * field-group container colour. Title and Icon hide their views when empty, Dismissable shows or
 * hides the dismiss icon, and tapping that icon hides the whole control. Initialize must run
 * before any property is set, because every setter writes straight into the views it looks up.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Views.Controls.Text
{
    [global::Android.Runtime.Register("dorvaLin.android.core.views.controls.text.MessageControl")]
    public class MessageControl : LinearLayout, ICrossMessageControl
    {
        ImageView _iconView;
        TextView _titleView;
        TextView _messageView;
        ImageView _dismissIconView;
        ICrossImage _icon;
        CrossFontSize _messageFontSize;
        DorvaLin.Core.Base.Resource.Color _backgroundColor;
        DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel _level;
        bool _dismissable;

        #region ICrossControl

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        #endregion

        #region ICrossMessageControl implementation

        public string Title
        {
            get { return _titleView.Text; }
            set
            {
                _titleView.Text = value;
                // A null or empty title collapses the title view so it takes no space.
                _titleView.Visibility = GetVisibility(!string.IsNullOrEmpty(value));
            }
        }

        public string Message
        {
            get { return _messageView.Text; }
            set { _messageView.Text = value; }
        }

        public ICrossImage Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                if (_icon != null)
                {
                    _icon.SetToImageView(_iconView);
                }

                // Visibility is updated even for null, so assigning null hides the icon view while
                // the image shown before stays set in it.
                _iconView.Visibility = GetVisibility(_icon != null);
            }
        }

        public CrossFontSize MessageFontSize
        {
            get { return _messageFontSize; }
            set
            {
                _messageFontSize = value;
                // The enum value is converted to an integer and used directly as a size in pixels,
                // so the pixel size is whatever number each CrossFontSize member holds.
                _messageView.SetTextSize(ComplexUnitType.Px, (float)(int)value);
            }
        }

        public DorvaLin.Core.Base.Resource.Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;

                SetBackgroundColor(value.ToAndroidColor());
            }
        }

        public DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel Level
        {
            get { return _level; }
            set
            {
                _level = value;

                // Going through the Icon and BackgroundColor setters applies both values to the
                // views, and also hides the icon when GetIcon returns null.
                Icon = GetIcon();
                BackgroundColor = GetBackgroundColor();
            }
        }

        public bool Dismissable
        {
            get { return _dismissable; }
            set
            {
                _dismissable = value;

                // A message that cannot be dismissed has its dismiss icon removed from the layout.
                _dismissIconView.Visibility = GetVisibility(Dismissable);
            }
        }

        #endregion

        #region Constructors

        public MessageControl(Context context) : base(context)
        {
            Initialize();
        }

        public MessageControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public MessageControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public MessageControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        void Initialize()
        {
            Inflate(Context, Resource.Layout.Control_Message, this);

            Orientation = Orientation.Horizontal;
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // Padding comes from a shared dimension value applied by an extension method.
            this.SetPadding(Dimensions.MessageControlPadding);

            _iconView = FindViewById<ImageView>(Resource.Id.icon);
            _titleView = FindViewById<TextView>(Resource.Id.title);
            _messageView = FindViewById<TextView>(Resource.Id.message);
            // Assigned only after _messageView has been found, because the setter applies the size
            // to that view.
            MessageFontSize = CrossFontSize.Normal;
            _dismissIconView = FindViewById<ImageView>(Resource.Id.dismissIcon);
            // The handler is also attached here; OnAttachedToWindow removes it before adding it
            // again, so the view never holds it twice.
            _dismissIconView.Click += OnDismiss;
        }

        #endregion

        ViewStates GetVisibility(bool visible) => visible ? ViewStates.Visible : ViewStates.Gone;

        ICrossImage GetIcon()
        {
            switch (_level)
            {
                case DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel.Info:
                    // Images are looked up by resource name, and each level has its own icon.
                    return CrossImage.FromResource("message_info");
                case DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel.Warn:
                    return CrossImage.FromResource("message_warn");
                case DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel.Error:
                    return CrossImage.FromResource("message_error");
                default:
                    // Any level without a case returns no icon, which hides the icon view.
                    return null;
            }
        }

        DorvaLin.Core.Base.Resource.Color GetBackgroundColor()
        {
            switch (_level)
            {
                case DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel.Info:
                    return Colors.MessageBlockInfoBackgroundColor;
                case DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel.Warn:
                    return Colors.MessageBlockWarnBackgroundColor;
                case DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel.Error:
                    return Colors.MessageBlockErrorBackgroundColor;
                default:
                    return Colors.FieldGroupContainerBackground;
            }
        }

        void OnDismiss(object sender, EventArgs e)
        {
            // Dismissing only hides the control; it raises no event, and setting Visible to true
            // shows it again.
            Visible = false;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Removing before adding keeps a single subscription, whether or not the handler from
            // Initialize or an earlier attach is still registered.
            _dismissIconView.Click -= OnDismiss;
            _dismissIconView.Click += OnDismiss;
        }

        protected override void OnDetachedFromWindow()
        {
            // Unsubscribes on detach; a later attach adds the handler again.
            _dismissIconView.Click -= OnDismiss;
            base.OnDetachedFromWindow();
        }
    }
}
