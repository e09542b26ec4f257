// Stand-in for the Android host API: text input (input filters that typed text passes through, TextView's filters
// and after-change event, buffer types, the text selection action mode with its menu) and focus directions.
using System;
using System.Linq;
using Android.Runtime;
using Android.Text;

namespace Android.Views
{
    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    [Register("android/view/Menu", "", "Android.Views.IMenuInvoker")]
    public interface IMenu : IJavaObject
    {
        void Clear();
    }

    [Register("android/view/MenuItem", "", "Android.Views.IMenuItemInvoker")]
    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
    }

    // The bar of actions on selected text (copy, paste); its callback may refuse to show it.
    [Register("android/view/ActionMode", DoNotGenerateAcw = true)]
    public abstract class ActionMode : Java.Lang.Object
    {
        [Register("android/view/ActionMode$Callback", "", "Android.Views.ActionMode/ICallbackInvoker")]
        public interface ICallback : IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);

            bool OnCreateActionMode(ActionMode mode, IMenu menu);

            bool OnPrepareActionMode(ActionMode mode, IMenu menu);

            void OnDestroyActionMode(ActionMode mode);
        }
    }

    public abstract partial class ViewGroup
    {
        /// <summary>
        /// Android skips hidden children, walks backward for some directions and passes both
        /// arguments on; here every child is asked in order.
        /// </summary>
        protected virtual bool OnRequestFocusInDescendants(int direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i).RequestFocus())
                {
                    return true;
                }
            }
            return false;
        }
    }
}

namespace Android.Text
{
    [Register("android/text/InputFilter", "", "Android.Text.IInputFilterInvoker")]
    public interface IInputFilter : IJavaObject
    {
        // The replacement for source[start, end) going into dest[dstart, dend), or null to take it as it is.
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    [Register("android/text/InputFilter$LengthFilter", DoNotGenerateAcw = true)]
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
            {
                return new Java.Lang.String(string.Empty);
            }
            if (keep >= end - start)
            {
                return null;
            }
            // Android steps back rather than split a surrogate pair; this stub cuts at exactly
            // keep characters.
            return source.SubSequenceFormatted(start, start + keep);
        }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        IInputFilter[] _filters = new IInputFilter[0];

        /// <summary>
        /// Android raises this after any change, SetText included; this stub raises it only from
        /// TypeText.
        /// </summary>
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public Android.Views.ActionMode.ICallback CustomSelectionActionModeCallback { get; set; }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public virtual void SetFilters(IInputFilter[] filters)
        {
            _filters = filters ?? throw new Java.Lang.IllegalArgumentException("filters");
        }

        public virtual IInputFilter[] GetFilters() => _filters;

        public virtual void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            // Android also runs the text through the input filters and keeps its spans; this stub
            // stores only the string.
            Text = text?.ToString();
        }

        // The user types text in place of the field's text: it passes the input filters first, as from the keyboard.
        public void TypeText(string typed)
        {
            Java.Lang.ICharSequence text = new Java.Lang.String(typed ?? string.Empty);
            var dest = new SpannableStringBuilder(Text);
            foreach (var filter in _filters)
            {
                text = filter.FilterFormatted(text, 0, text.Length(), dest, 0, dest.Length()) ?? text;
            }
            SetText(text, BufferType.Editable);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(Text)));
        }
    }
}
