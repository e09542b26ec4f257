/*
 * Block widget registered for GroupedValuesListViewModel in read state. The constructor inflates
 * the block layout and keeps the no-data TextView and the grouped adaptive list found in it.
 * SetBindings then creates this view's binding context from the widget view model and binds block
 * visibility, caption, style, list items, item selection and the no-data message. SetBindings
 * depends on the fields set in the constructor.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [WidgetViewFor(typeof(GroupedValuesListViewModel), FormState.Read, FormStyle.Default)]
    public class GroupedValuesListView : BlockView, IBindingOwnerWidgetView
    {
        private readonly TextView _messageView;
        private readonly GroupedValuesAdaptiveListView _listView;

        /// <summary>
        /// Builds a new inflater from the view's Context on each access.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public IMvxBindingContext BindingContext { get; set; }

        public GroupedValuesListView(Context context) : base(context)
        {
            // Inflated with attachToRoot false and handed to SetContentView, so BlockView decides
            // where the content goes.
            var view = LayoutInflater.Inflate(Resource.Layout.Widget_List_GroupedValuesList, this, false);
            SetContentView(view);
            // The null-conditional lookups leave both fields null when inflation yields no view.
            _messageView = view?.FindViewById<TextView>(Resource.Id.noDataPlaceholder);
            _listView = view?.FindViewById<GroupedValuesAdaptiveListView>(Resource.Id.listView);
        }

        public virtual void SetBindings(WidgetViewModel viewModel)
        {
            // The context has to exist before CreateBindingSet so the set binds against this
            // viewModel; each call replaces the previous context.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<GroupedValuesListView, GroupedValuesListViewModel>();
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(this).For(view => view.Caption).To(vm => vm.Caption).OneWay();
            set.Bind(this).For(view => view.BlockStyle).To(vm => vm.BlockStyle).OneWay();
            set.Bind(_listView).For(view => view.ItemsSource).To(vm => vm.Items).OneWay();
            // ItemClick receives the view model's ItemSelected command, so taps reach the view
            // model with no click handler here.
            set.Bind(_listView).For(view => view.ItemClick).To(vm => vm.ItemSelected).OneWay();
            set.Bind(_messageView).For(textView => textView.Text).To(vm => vm.NoDataAvailableMessage).OneWay();
            // Text and visibility of the no-data message come from separate properties, so the
            // message can be hidden while its text stays set.
            set.Bind(_messageView).For(textView => textView.Visibility).To(vm => vm.NoDataAvailableMessageVisible).WithConversion("Visibility").OneWay();
            set.Apply();
        }
    }
}
