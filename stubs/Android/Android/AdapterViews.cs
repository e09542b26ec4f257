// Stand-in for the Android host API: AdapterView, AbsListView, ListView, ExpandableListView, Spinner, AutoCompleteTextView and RadioGroup with their selection and click events.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        int _selectedItemPosition = InvalidPosition;

        protected AdapterView(Context context)
            : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual int SelectedItemPosition => _selectedItemPosition;

        /// <summary>
        /// In this stub, ItemSelected fires at once with a null view and the position used as the
        /// id. Android passes the selected item's view and the adapter's item id.
        /// </summary>
        public virtual void SetSelection(int position)
        {
            if (_selectedItemPosition == position)
            {
                return;
            }
            _selectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, position));
        }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            if (handler == null)
            {
                return false;
            }
            handler(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // Every child is laid out at the same top-left padding corner. ListView in Android
                // places its items one below another.
                child.Layout(PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public abstract partial class AbsListView : AdapterView
    {
        protected AbsListView(Context context)
            : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public partial class ListView : AbsListView
    {
        public ListView(Context context)
            : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public partial class ExpandableListView : ListView
    {
        public ExpandableListView(Context context)
            : base(context)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public partial class Spinner : AdapterView
    {
        public Spinner(Context context)
            : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public partial class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context)
            : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        /// <summary>
        /// Android's performCompletion takes no position and puts the chosen item's text into the
        /// field. This stub only raises ItemClick, with a null parent and the position used as the
        /// id.
        /// </summary>
        public void PerformCompletion(int position)
        {
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, this, position, position));
        }
    }

    public partial class RadioGroup : LinearLayout
    {
        int _checkedRadioButtonId = -1;

        public RadioGroup(Context context)
            : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public int CheckedRadioButtonId => _checkedRadioButtonId;

        /// <summary>
        /// Only the stored id changes and CheckedChange is raised. Android's check also unchecks
        /// the old RadioButton child and checks the new one.
        /// </summary>
        public void Check(int id)
        {
            if (_checkedRadioButtonId == id)
            {
                return;
            }
            _checkedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }
}
