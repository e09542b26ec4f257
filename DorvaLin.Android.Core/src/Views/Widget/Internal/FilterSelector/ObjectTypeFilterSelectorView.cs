/*
 * Shows a selectable list of object-type filters with a "select all" row above it. Each
 * constructor inflates the layout and caches the list, caption, select-all container and checkbox.
 * SetBindings later gives the list an adapter built on the new binding context and binds those
 * views to the view model's items, caption, select-all command and all-selected flag. SetBindings
 * relies on a constructor having already run, since it uses the cached views.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FilterSelector;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal.FilterSelector
{
    /// <summary>
    /// Links this view to ObjectTypeFilterSelectorViewModel for FormState.Read and
    /// FormStyle.Default.
    /// </summary>
    [WidgetViewFor(typeof(ObjectTypeFilterSelectorViewModel), FormState.Read, FormStyle.Default)]
    public class ObjectTypeFilterSelectorView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IScrollableWidgetView, IFillerWidgetView
    {
        /// <summary>
        /// These four fields are set in Initialize and stay null until a constructor has run it.
        /// </summary>
        private ObjectTypeFilterSelectorListView _listView;
        private TextView _textview;
        private RelativeLayout _selectAllContainer;
        private CheckBox _selectAllCheckBox;

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            // The adapter is created after BindingContext is assigned, because it is given that
            // context for its item views.
            _listView.Adapter = new ObjectTypeFilterSelectorAdapter(Context, BindingContext);

            // These bindings do not call OneWay, so each uses the default binding mode rather than
            // the one-way mode the field views use.
            var set = this.CreateBindingSet<ObjectTypeFilterSelectorView, ObjectTypeFilterSelectorViewModel>(); 

            set.Bind<TextView>(_textview)
                .For(label => label.Text)
                .To(vm => vm.SelectAllCaption);

            set.Bind<ObjectTypeFilterSelectorListView>(_listView)
                .For(list => list.ItemsSource)
                .To(vm => vm.FilterItems);

            // Tapping anywhere in the container, not only on the checkbox, runs SelectAllCommand.
            set.Bind<RelativeLayout>(_selectAllContainer)
                .For("Click")
                .To(vm => vm.SelectAllCommand);

            // The checkbox shows IsAllSelected; the container click is what triggers the command.
            set.Bind<CheckBox>(_selectAllCheckBox)
                .For("Checked")
                .To(vm => vm.IsAllSelected);

            set.Apply();
        }

        public ObjectTypeFilterSelectorView(Context context) : base(context)
        {
            Initialize(context);
        }

        public ObjectTypeFilterSelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public ObjectTypeFilterSelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        /// <summary>
        /// All three constructors route here, so a view inflated from XML or created in code gets
        /// the same child layout and cached references.
        /// </summary>
        private void Initialize(Context context)
        {
            // Inflate with this as root attaches the layout's children directly to this
            // RelativeLayout; the returned view is then searched for the ids.
            var view = Inflate(context, Resource.Layout.Widget_Internal_ObjectTypeFilterSelector, this);

            // Full width and content height, matching the sizing that BaseFieldView applies to
            // field widgets.
            LayoutParameters = new LayoutParams(
                ViewGroup.LayoutParams.MatchParent, 
                ViewGroup.LayoutParams.WrapContent);

            _listView = view.FindViewById<ObjectTypeFilterSelectorListView>(Resource.Id.listView);
            _textview = view.FindViewById<TextView>(Resource.Id.objectTypeFilterSelectorToggleAllText);
            _selectAllContainer = view.FindViewById<RelativeLayout>(Resource.Id.objectTypeFilterSelectorToggleAllContainer);
            _selectAllCheckBox = view.FindViewById<CheckBox>(Resource.Id.objectTypeFilterSelectorToggleAllCheckBox);
        }

        /// <summary>
        /// Register gives the nested list view a fixed Java class name, so layout XML can create it
        /// by that name.
        /// </summary>
        [Register("dorvaLin.android.core.views.widget.internal.filterSelector.ObjectTypeFilterSelectorListView")]
        public class ObjectTypeFilterSelectorListView : DorvaLin.Android.Core.Views.Bindable.BindableListView<ObjectTypeFilterSelectorItemViewModel>
        {
            public ObjectTypeFilterSelectorListView(Context context) : base(context)
            {
            }

            public ObjectTypeFilterSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            /// <summary>
            /// The three constructors mirror the Android view constructors, including the
            /// context-and-attributes one used when inflating from XML; none adds behaviour.
            /// </summary>
            public ObjectTypeFilterSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
            {
            }
        }
    }
}
