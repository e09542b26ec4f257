// Replacement of MvvmCross for this project: the Android binding context, layout inflater holder, list/spinner/radio views and the Android target bindings (click, text, checked, progress, visibility, images, selections).
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Binding.ExtensionMethods;

namespace Cirrious.MvvmCross.Binding.Droid.Views
{
    public interface IMvxLayoutInflater
    {
        LayoutInflater LayoutInflater { get; }
    }

    /// <summary>A list view over an items source; SelectedItem bindings map positions to its items.</summary>
    public class MvxListView : ListView
    {
        /// <summary>
        /// Unlike the MvvmCross constructor, this one reads no item template from the attributes
        /// and sets up no adapter.
        /// </summary>
        public MvxListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// This stub only stores the sequence, while the MvvmCross list view hands its items source
        /// to the adapter it creates and so fills the rows. Here setting it shows nothing, and the
        /// SelectedItem bindings just read it back to turn positions into items.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }
    }

    public class MvxExpandableListView : ExpandableListView
    {
        public MvxExpandableListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// As with the list view, the stub keeps the sequence without any adapter, unlike
        /// MvvmCross, whose expandable list passes it to its adapter to build the groups shown.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }
    }

    public class MvxSpinner : Spinner
    {
        public MvxSpinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// The stub spinner just stores the sequence; in MvvmCross the setter goes to the spinner's
        /// adapter, which supplies the drop-down items.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }
    }

    /// <summary>A radio group whose n-th child button stands for the n-th item of its items source.</summary>
    public class MvxRadioGroup : RadioGroup
    {
        public MvxRadioGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Stored only; the MvvmCross radio group adds one child button per item through its
        /// adapter, whereas this stub adds none when the value is set.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }
    }
}

namespace Cirrious.MvvmCross.Binding.Droid.BindingContext
{
    public class MvxAndroidBindingContext : MvxBindingContext
    {
        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflater inflator = null, object dataContext = null)
            : base(dataContext)
        {
            DroidContext = droidContext;
            LayoutInflaterHolder = inflator;
        }

        public Context DroidContext { get; }

        public IMvxLayoutInflater LayoutInflaterHolder { get; }
    }
}

namespace Cirrious.MvvmCross.Binding.Droid.Target
{
    /// <summary>A target binding on an Android view: SetValue hands the live target to SetValueImpl.</summary>
    public abstract class MvxAndroidTargetBinding : MvxTargetBinding
    {
        protected MvxAndroidTargetBinding(object target)
            : base(target)
        {
        }

        /// <summary>The app's Android globals (its application context), as registered with the container.</summary>
        protected Cirrious.CrossCore.Droid.IMvxAndroidGlobals AndroidGlobals
        {
            get
            {
                Cirrious.CrossCore.Mvx.TryResolve(out Cirrious.CrossCore.Droid.IMvxAndroidGlobals globals);
                return globals;
            }
        }

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
                return;
            SetValueImpl(target, value);
        }

        protected abstract void SetValueImpl(object target, object value);
    }

    public abstract class MvxCommandTargetBindingBase : MvxAndroidTargetBinding
    {
        protected MvxCommandTargetBindingBase(object target)
            : base(target)
        {
        }

        protected ICommand Command { get; private set; }

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value)
        {
            Command = value as ICommand;
        }

        protected bool TryExecute()
        {
            var command = Command;
            if (command == null || !command.CanExecute(null))
                return false;
            command.Execute(null);
            return true;
        }
    }

    public class MvxViewClickBinding : MvxCommandTargetBindingBase
    {
        public MvxViewClickBinding(View view)
            : base(view)
        {
            view.Click += OnClick;
        }

        private void OnClick(object sender, EventArgs e)
        {
            TryExecute();
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is View view)
                view.Click -= OnClick;
            base.Dispose(isDisposing);
        }
    }

    public class MvxViewLongClickBinding : MvxCommandTargetBindingBase
    {
        public MvxViewLongClickBinding(View view)
            : base(view)
        {
            view.LongClick += OnLongClick;
        }

        private void OnLongClick(object sender, View.LongClickEventArgs e)
        {
            e.Handled = TryExecute();
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is View view)
                view.LongClick -= OnLongClick;
            base.Dispose(isDisposing);
        }
    }

    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        private bool _isSettingText;

        public MvxTextViewTextTargetBinding(TextView textView)
            : base(textView)
        {
            textView.TextChanged += OnTextChanged;
        }

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var textView = (TextView)target;
            var text = value?.ToString() ?? string.Empty;
            if (textView.Text == text)
                return;
            _isSettingText = true;
            try
            {
                textView.Text = text;
            }
            finally
            {
                _isSettingText = false;
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            if (_isSettingText)
                return;
            if (Target is TextView textView)
                FireValueChanged(textView.Text);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is TextView textView)
                textView.TextChanged -= OnTextChanged;
            base.Dispose(isDisposing);
        }
    }

    public class MvxCompoundButtonCheckedTargetBinding : MvxPropertyInfoTargetBinding<CompoundButton>
    {
        public MvxCompoundButtonCheckedTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
            if (View != null)
                View.CheckedChange += OnCheckedChange;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            FireValueChanged(e.IsChecked);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && View != null)
                View.CheckedChange -= OnCheckedChange;
            base.Dispose(isDisposing);
        }
    }

    public class MvxSeekBarProgressTargetBinding : MvxPropertyInfoTargetBinding<SeekBar>
    {
        public MvxSeekBarProgressTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
            if (View != null)
                View.ProgressChanged += OnProgressChanged;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        private void OnProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            if (e.FromUser)
                FireValueChanged(e.Progress);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && View != null)
                View.ProgressChanged -= OnProgressChanged;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>Reports the text the user picked from the completion list; the view holds no object to set.</summary>
    public class MvxAutoCompleteTextViewSelectedObjectTargetBinding : MvxPropertyInfoTargetBinding<AutoCompleteTextView>
    {
        public MvxAutoCompleteTextViewSelectedObjectTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
            if (View != null)
                View.ItemClick += OnItemClick;
        }

        public override Type TargetType => typeof(object);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWayToSource;

        public override void SetValue(object value)
        {
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            FireValueChanged(View?.Text);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && View != null)
                View.ItemClick -= OnItemClick;
            base.Dispose(isDisposing);
        }
    }

    public class MvxViewVisibleBinding : MvxAndroidTargetBinding
    {
        public MvxViewVisibleBinding(View view)
            : base(view)
        {
        }

        public override Type TargetType => typeof(bool);

        /// <summary>
        /// Only a boxed true shows the view in this stub, and anything else, null included, sets it
        /// to gone; MvvmCross instead converts the value to a boolean before choosing.
        /// </summary>
        protected override void SetValueImpl(object target, object value)
        {
            ((View)target).Visibility = value is bool visible && visible ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    public class MvxViewHiddenBinding : MvxAndroidTargetBinding
    {
        public MvxViewHiddenBinding(View view)
            : base(view)
        {
        }

        public override Type TargetType => typeof(bool);

        /// <summary>
        /// Likewise only a boxed true hides the view here, where MvvmCross converts the value to a
        /// boolean first.
        /// </summary>
        protected override void SetValueImpl(object target, object value)
        {
            ((View)target).Visibility = value is bool hidden && hidden ? ViewStates.Gone : ViewStates.Visible;
        }
    }

    public class MvxImageViewBitmapTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewBitmapTargetBinding(ImageView imageView)
            : base(imageView)
        {
        }

        public override Type TargetType => typeof(Bitmap);

        protected override void SetValueImpl(object target, object value)
        {
            ((ImageView)target).SetImageBitmap(value as Bitmap);
        }
    }

    public class MvxImageViewDrawableTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewDrawableTargetBinding(ImageView imageView)
            : base(imageView)
        {
        }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            ((ImageView)target).SetImageResource(value is int resourceId ? resourceId : 0);
        }
    }

    public class MvxAdapterViewSelectedItemPositionTargetBinding : MvxAndroidTargetBinding
    {
        public MvxAdapterViewSelectedItemPositionTargetBinding(AdapterView adapterView)
            : base(adapterView)
        {
            adapterView.ItemSelected += OnItemSelected;
        }

        public override Type TargetType => typeof(int);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            ((AdapterView)target).SetSelection(value is int position ? position : AdapterView.InvalidPosition);
        }

        private void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            FireValueChanged(e.Position);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is AdapterView adapterView)
                adapterView.ItemSelected -= OnItemSelected;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>Base of the SelectedItem bindings: an item of the view's items source stands for its position.</summary>
    public abstract class MvxItemsSourceSelectedItemBindingBase : MvxAndroidTargetBinding
    {
        protected MvxItemsSourceSelectedItemBindingBase(object target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(object);

        protected abstract IEnumerable ItemsSourceOf(object target);

        protected void FireItemAt(int position)
        {
            var target = Target;
            if (target == null)
                return;
            FireValueChanged(ItemsSourceOf(target).ElementAt(position));
        }

        protected int PositionOf(object target, object item)
        {
            return ItemsSourceOf(target).GetPosition(item);
        }
    }

    public class MvxSpinnerSelectedItemBinding : MvxItemsSourceSelectedItemBindingBase
    {
        public MvxSpinnerSelectedItemBinding(MvxSpinner spinner)
            : base(spinner)
        {
            spinner.ItemSelected += OnItemSelected;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override IEnumerable ItemsSourceOf(object target) => ((MvxSpinner)target).ItemsSource;

        protected override void SetValueImpl(object target, object value)
        {
            ((MvxSpinner)target).SetSelection(PositionOf(target, value));
        }

        private void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            FireItemAt(e.Position);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is MvxSpinner spinner)
                spinner.ItemSelected -= OnItemSelected;
            base.Dispose(isDisposing);
        }
    }

    public class MvxListViewSelectedItemTargetBinding : MvxItemsSourceSelectedItemBindingBase
    {
        public MvxListViewSelectedItemTargetBinding(MvxListView listView)
            : base(listView)
        {
            listView.ItemClick += OnItemClick;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWayToSource;

        protected override IEnumerable ItemsSourceOf(object target) => ((MvxListView)target).ItemsSource;

        protected override void SetValueImpl(object target, object value)
        {
            ((MvxListView)target).SetSelection(PositionOf(target, value));
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            FireItemAt(e.Position);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is MvxListView listView)
                listView.ItemClick -= OnItemClick;
            base.Dispose(isDisposing);
        }
    }

    public class MvxExpandableListViewSelectedItemTargetBinding : MvxItemsSourceSelectedItemBindingBase
    {
        public MvxExpandableListViewSelectedItemTargetBinding(MvxExpandableListView listView)
            : base(listView)
        {
            listView.ItemClick += OnItemClick;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWayToSource;

        protected override IEnumerable ItemsSourceOf(object target) => ((MvxExpandableListView)target).ItemsSource;

        protected override void SetValueImpl(object target, object value)
        {
            ((MvxExpandableListView)target).SetSelection(PositionOf(target, value));
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            FireItemAt(e.Position);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is MvxExpandableListView listView)
                listView.ItemClick -= OnItemClick;
            base.Dispose(isDisposing);
        }
    }

    public class MvxRadioGroupSelectedItemBinding : MvxItemsSourceSelectedItemBindingBase
    {
        public MvxRadioGroupSelectedItemBinding(MvxRadioGroup radioGroup)
            : base(radioGroup)
        {
            radioGroup.CheckedChange += OnCheckedChange;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override IEnumerable ItemsSourceOf(object target) => ((MvxRadioGroup)target).ItemsSource;

        protected override void SetValueImpl(object target, object value)
        {
            var radioGroup = (MvxRadioGroup)target;
            var child = radioGroup.GetChildAt(PositionOf(target, value));
            radioGroup.Check(child?.Id ?? -1);
        }

        private void OnCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            if (!(Target is MvxRadioGroup radioGroup))
                return;
            for (var i = 0; i < radioGroup.ChildCount; i++)
            {
                if (radioGroup.GetChildAt(i).Id == e.CheckedId)
                {
                    FireItemAt(i);
                    return;
                }
            }
            FireValueChanged(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is MvxRadioGroup radioGroup)
                radioGroup.CheckedChange -= OnCheckedChange;
            base.Dispose(isDisposing);
        }
    }
}
