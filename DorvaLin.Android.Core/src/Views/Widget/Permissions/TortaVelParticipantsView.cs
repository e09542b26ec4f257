/*
 * Shows a read-only list of permission participants inside a block, registered for the read state
 * of the participants view model. The constructor inflates the shared internal list layout and
 * makes the list the block's content. SetBindings then wraps the given view model in a fresh
 * MvvmCross binding context and binds the block's visibility, caption, style and disabled flag,
 * plus the list's items and radial menu command.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    /// <summary>
    /// Read-only participant list shown in normal state; the edit state uses its own view.
    /// </summary>
    [WidgetViewFor(typeof(TortaVelParticipantsViewModel), FormState.Read, FormStyle.Content)]
    public class TortaVelParticipantsView: BlockView, IBindingOwnerWidgetView
    {
        private readonly InternalPermissionAdaptiveListView _listView;

        /// <summary>
        /// Fetched from the context on each access; in this class only the constructor uses it, to
        /// inflate the list.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        /// <summary>
        /// Hides the base BindingContext so the binding set below uses this MvvmCross context.
        /// </summary>
        public new IMvxBindingContext BindingContext { get; set; }
        public TortaVelParticipantsView(Context context) : base(context)
        {
            // The layout's root element must be the adaptive list itself, or this cast throws.
            _listView = (InternalPermissionAdaptiveListView) LayoutInflater.Inflate(Resource.Layout.Widget_Permissions_Internal_List, this, false);

            // Inflating with attachToRoot false above leaves this call to place the list as the
            // block's content.
            SetContentView(_listView);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            
            BindingContext = new MvxAndroidBindingContext(Context, (IMvxLayoutInflater) this, viewModel);

            var bindingSet =
                this.CreateBindingSet<TortaVelParticipantsView, TortaVelParticipantsViewModel>();
            bindingSet.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility", null)
                .OneWay();
            // Binds the nested Value of the caption rather than the caption object itself.
            bindingSet.Bind(this)
                .For(view => view.Caption)
                .To(vm => vm.Caption.Value)
                .OneWay();
            bindingSet.Bind(this)
                .For(view => view.BlockStyle)
                .To(vm => vm.BlockStyle)
                .OneWay();
            bindingSet.Bind(this)
                .For(view => view.Disabled)
                .To(vm => vm.Disabled)
                .OneWay();

            // One-way, so changes to Items reach the list, but the list never writes back to the
            // view model.
            bindingSet.Bind(_listView)
                .For(view => view.ItemsSource)
                .To(vm => vm.Items)
                .OneWay();

            // Passes the view model's radial menu command down to the list.
            bindingSet.Bind(_listView)
                .For("RadialMenuOnList")
                .To(vm => vm.OpenRadialMenuCommand)
                .OneWay();
            
            // No binding takes effect until Apply runs, so every binding must be added above it.
            bindingSet.Apply();
        }
    }
}
