// Stand-in for the Android host API: android.app.Dialog and AlertDialog; a dialog keeps its title, message, view, items and buttons, and a pressed button calls its handler.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.App
{
    [Register("android/app/Dialog", DoNotGenerateAcw = true)]
    public partial class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public event EventHandler DismissEvent;

        public Context Context { get; }

        bool _showing;
        bool _cancelable = true;

        static readonly List<Dialog> ShowingDialogs = new List<Dialog>();

        /// <summary>The dialogs shown and not dismissed yet, oldest first: what a screen shows over the activity.</summary>
        public static IReadOnlyList<Dialog> Showing
        {
            get
            {
                lock (ShowingDialogs)
                {
                    return ShowingDialogs.ToArray();
                }
            }
        }

        public void SetCancelable(bool flag)
        {
            _cancelable = flag;
        }

        /// <summary>
        /// Showing a dialog that already shows adds it to Showing a second time here, while
        /// Android's Show on a showing dialog only makes it visible again.
        /// </summary>
        public virtual void Show()
        {
            _showing = true;
            lock (ShowingDialogs)
            {
                ShowingDialogs.Add(this);
            }
        }

        public virtual void Dismiss()
        {
            if (!_showing)
            {
                return;
            }
            _showing = false;
            lock (ShowingDialogs)
            {
                ShowingDialogs.Remove(this);
            }
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    [Register("android/app/AlertDialog", DoNotGenerateAcw = true)]
    public class AlertDialog : Dialog
    {
        readonly Button[] _buttons = new Button[3];

        protected AlertDialog(Context context)
            : base(context)
        {
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public View View { get; private set; }

        /// <summary>
        /// Items are only kept: nothing here calls the items handler, while on Android a tap on an
        /// item calls it with the item's index and dismisses the dialog.
        /// </summary>
        public string[] Items { get; private set; }

        /// <summary>
        /// Gives the button as soon as Create has set it, and null for a type never set; Android's
        /// AlertDialog gives null until it has been shown, and afterwards a hidden button for a
        /// type never set.
        /// </summary>
        public Button GetButton(int whichButton)
        {
            int index = -whichButton - 1;
            return index >= 0 && index < _buttons.Length ? _buttons[index] : null;
        }

        EventHandler<DialogClickEventArgs> _itemsHandler;

        protected void SetButton(DialogButtonType type, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (sender, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs((int)type));
                Dismiss();
            };
            _buttons[-(int)type - 1] = button;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _title;
            string _message;
            View _view;
            bool _cancelable = true;
            string[] _items;
            EventHandler<DialogClickEventArgs> _itemsHandler;
            readonly Tuple<string, EventHandler<DialogClickEventArgs>>[] _buttons = new Tuple<string, EventHandler<DialogClickEventArgs>>[3];

            public Builder(Context context)
            {
                _context = context;
            }

            /// <summary>
            /// The theme resource is ignored, unlike Android, which builds the dialog with that
            /// theme.
            /// </summary>
            public Builder(Context context, int themeResId)
                : this(context)
            {
            }

            public Context Context => _context;

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                _view = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _cancelable = cancelable;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _items = items;
                _itemsHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Neutral, text, handler);

            public virtual AlertDialog Create()
            {
                var dialog = NewDialog(_context);
                dialog.Title = _title;
                dialog.Message = _message;
                dialog.View = _view;
                dialog.Items = _items;
                dialog._itemsHandler = _itemsHandler;
                dialog.SetCancelable(_cancelable);
                foreach (DialogButtonType type in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
                {
                    var button = _buttons[-(int)type - 1];
                    if (button != null)
                    {
                        dialog.SetButton(type, button.Item1, button.Item2);
                    }
                }
                return dialog;
            }

            protected virtual AlertDialog NewDialog(Context context) => new AlertDialog(context);

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            Builder SetButton(DialogButtonType type, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons[-(int)type - 1] = Tuple.Create(text, handler);
                return this;
            }
        }
    }
}
