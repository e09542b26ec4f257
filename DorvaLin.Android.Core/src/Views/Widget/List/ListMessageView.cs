/*
 * Shows a message belonging to a list. Setting Message clears any message shown before, inflates a
 * plain or info layout into this frame and fills in its text. It then shows the frame with a
 * bottom padding read from XML, or hides it with zero padding when there is no message. Bottom
 * padding and text alignment are read once from the XML attributes in the constructor.
 */
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [Register("dorvaLin.android.core.views.widget.list.ListMessageView")]
    public class ListMessageView : FrameLayout
    {
        private readonly TextAlignment _textAlignment;
        private readonly int _paddingBottom;
        private TextView _messageTextView;
        private MassDataMessage _message;
        /// <summary>
        /// A null Message counts as None, so setting it to null hides the view.
        /// </summary>
        private MassDataMessageType CurrentMessageType => Message?.MessageType ?? MassDataMessageType.None;
        private string CurrentMessageText => Message?.Text ?? string.Empty;

        public MassDataMessage Message
        {
            get => _message;
            set
            {
                _message = value;
                OnMessageChanged();
            }
        }

        public ListMessageView(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
            int[] attributes = {
                global::Android.Resource.Attribute.PaddingBottom,
                global::Android.Resource.Attribute.TextAlignment
            };

            TypedArray myAttributes = context.ObtainStyledAttributes(attributeSet, attributes);
            // The indices 1 and 0 are positions in the attributes array: textAlignment defaults to
            // ViewStart and paddingBottom to 0 pixels when absent.
            _textAlignment = (TextAlignment)myAttributes.GetInt(1, (int)TextAlignment.ViewStart);
            _paddingBottom = myAttributes.GetDimensionPixelSize(0, 0);
        }

        private void OnMessageChanged()
        {
            // _messageTextView is set only once a message has been shown and is never cleared, so
            // the first change skips RemoveAllViews and every later change removes the old
            // content.
            if (_messageTextView != null)
            {
                RemoveAllViews();
            }

            // Only Plain and Info add content; any other type that is not None leaves the frame
            // empty but still visible and padded.
            switch (CurrentMessageType)
            {
                case MassDataMessageType.Plain:
                    ShowPlainMessage();
                    break;
                case MassDataMessageType.Info:
                    ShowInfoMessage();
                    break;
            }

            if (CurrentMessageType == MassDataMessageType.None)
            {
                Visibility = ViewStates.Gone;
                SetPadding(0, 0, 0, 0);
            }
            else
            {
                Visibility = ViewStates.Visible;
                SetPadding(0, 0, 0, _paddingBottom);
            }
        }

        private void ShowPlainMessage()
        {
            // With attachToRoot true, Inflate returns this frame, so the lookup searches all
            // children; RemoveAllViews above ensures only the new message's TextView is there.
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.Widget_ListMessage_Plain, this, true);
            _messageTextView = view.FindViewById<TextView>(Resource.Id.listMessageText);
            _messageTextView.Text = CurrentMessageText;
            // Only Center alignment centres the text; every other value, including the ViewStart
            // default, gives left-aligned, vertically centred text.
            _messageTextView.Gravity = _textAlignment == TextAlignment.Center ? GravityFlags.Center : GravityFlags.Left | GravityFlags.CenterVertical;
        }

        private void ShowInfoMessage()
        {
            // The info layout keeps its own gravity; _textAlignment affects plain messages only.
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.Widget_ListMessage_Info, this, true);
            _messageTextView = view.FindViewById<TextView>(Resource.Id.listMessageText);
            _messageTextView.Text = CurrentMessageText;
        }
    }
}
