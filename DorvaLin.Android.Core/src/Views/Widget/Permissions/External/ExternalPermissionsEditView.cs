/*
 * Shows the external permissions editor widget as a block that holds a recycler with one item per
 * section. The widget framework picks this view for ExternalPermissionsEditViewModel and calls
 * SetBindings with it. That call binds the block's visibility, disabled state, caption and style,
 * and feeds Sections to the recycler. The recycler inflates an ExternalPermissionsEditSectionView
 * for each section and calls its CreateBindings.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.External
{
    [WidgetViewFor(typeof(ExternalPermissionsEditViewModel))]
    public class ExternalPermissionsEditView : BlockView, IBindingOwnerWidgetView
    {
        public sealed class ExternalPermissionsEditSectionListView : BindableRecyclerView<ExternalPermissionsEditSectionView>
        {
            public ExternalPermissionsEditSectionListView(Context context)
                : base(context)
            {
                // Nested scrolling is turned off so that the recycler does not scroll on its own
                // and the enclosing scroll view handles the gesture.
                NestedScrollingEnabled = false;
            }

            protected override ExternalPermissionsEditSectionView CreateItemView()
            {
                // Inflating with attachToRoot false lets the recycler attach the row itself. The
                // cast requires the layout's root element to be an
                // ExternalPermissionsEditSectionView.
                return (ExternalPermissionsEditSectionView)LayoutInflater.From(Context)
                                     ?.Inflate(Resource.Layout.Widget_Permissions_External_Edit_Section, this, false);
            }

            protected override void CreateItemBindings(ExternalPermissionsEditSectionView itemView)
            {
                // Each section binds itself; it runs after inflation, when the child views can be
                // found.
                itemView.CreateBindings();
            }
        }

        private readonly BindableRecyclerView<ExternalPermissionsEditSectionView> _sectionsView;

        public IMvxBindingContext BindingContext { get; set; }

        protected override CrossThickness ContentStylePadding
        {
            get { return Dimensions.FieldGroupContentStylePadding; }
        }

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.From(Context); }
        }

        public ExternalPermissionsEditView(Context context)
            : base(context)
        {
            _sectionsView = new ExternalPermissionsEditSectionListView(context);
            SetContentView(_sectionsView);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The context must hold the view model before CreateBindingSet, because the binding
            // set binds against this view's BindingContext.
            BindingContext = new MvxBindingContext(viewModel);

            var set = this.CreateBindingSet<ExternalPermissionsEditView, ExternalPermissionsEditViewModel>();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();
            set.Bind(this).For(view => view.Disabled).To(vm => vm.Disabled).OneWay();
            set.Bind(this).For(view => view.Caption).To(vm => vm.Caption).OneWay();
            set.Bind(this).For(view => view.BlockStyle).To(vm => vm.BlockStyle).OneWay();
            // Each entry of Sections becomes one row in the recycler.
            set.Bind(_sectionsView).For(view => view.ItemsSource).To(vm => vm.Sections).OneWay();

            set.Apply();
        }
    }
}
