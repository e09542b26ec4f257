// Stand-in for the Android host API: View.LongClick, raised by PerformLongClick (a handler marks it handled).
using System;

namespace Android.Views
{
    public partial class View
    {
        public event EventHandler<LongClickEventArgs> LongClick;

        public virtual bool PerformLongClick()
        {
            var handler = LongClick;
            if (handler == null)
            {
                return false;
            }
            var args = new LongClickEventArgs(true);
            handler(this, args);
            return args.Handled;
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }
}
