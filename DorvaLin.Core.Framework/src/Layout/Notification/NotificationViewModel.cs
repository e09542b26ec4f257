/*
 * Holds a notification's message and icon along with its display time. Taps are routed to an
 * action supplied when the notification is shown, and only while it is visible.
 */
using System;
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Layout.Notification
{
    public class NotificationViewModel
    {
        public static readonly TimeSpan AnimationDuration = TimeSpan.FromMilliseconds(500);

        private readonly ICommand _tapCommand;

        private Action<ICommand> _tapTriggerAction;

        public string Message { get; }

        public string Icon { get; }

        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(5);

        public NotificationPosition Position { get; internal set; }

        public NotificationWidth Width { get; internal set; }

        public NotificationViewModel(string message, string icon, ICommand tapCommand = null)
        {
            // A null message or icon becomes an empty string.
            Message = message ?? string.Empty;
            Icon = icon ?? string.Empty;
            _tapCommand = tapCommand;
        }

        internal void OnShown(Action<ICommand> tapTriggerAction)
        {
            _tapTriggerAction = tapTriggerAction;
        }

        internal void OnHidden()
        {
            _tapTriggerAction = null;
        }

        public void OnTapped()
        {
            // Before OnShown or after OnHidden there is no action, so a tap does nothing. The tap
            // command passed along may be null.
            _tapTriggerAction?.Invoke(_tapCommand);
        }
    }
}
