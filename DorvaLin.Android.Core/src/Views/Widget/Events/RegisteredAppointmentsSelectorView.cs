/*
 * Shows the registered-appointments selector as a block whose content is drawn by a
 * RegisteredAppointmentsSelectorRenderer inside a BindingOwnerRenderableView. SetBindings is
 * called with the widget's view model after construction. It binds the block's visibility, style
 * and caption, then hands the same view model to the renderable view as its data context.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Events;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Android.Core.Views.Widget.Events
{
    [WidgetViewFor(typeof(RegisteredAppointmentsSelectorViewModel), FormState.Read, FormStyle.Default)]
    public class RegisteredAppointmentsSelectorView : BlockView, IBindingOwnerWidgetView
    {
        private readonly BindingOwnerRenderableView _renderableView;

        /// <summary>
        /// Creates a new inflater from the current Context on every access.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public IMvxBindingContext BindingContext { get; set; }


        public RegisteredAppointmentsSelectorView(Context context) : base(context)
        {
            _renderableView = new BindingOwnerRenderableView(context)
            {
                Renderer = new RegisteredAppointmentsSelectorRenderer()
            };

            SetContentView(_renderableView);
        }


        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(viewModel);

            var set = this.CreateBindingSet<RegisteredAppointmentsSelectorView, RegisteredAppointmentsSelectorViewModel>();

            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            set.Bind(this)
                .For(view => view.BlockStyle)
                .To(vm => vm.BlockStyle)
                .OneWay();

            set.Bind(this)
                .For(view => view.Caption)
                .To(vm => vm.Caption)
                .OneWay();

            set.Apply();

            // The renderable view gets its data context only after the block bindings are applied,
            // so the renderer works from the same view model that the bindings read.
            _renderableView.DataContext = viewModel;
        }
    }
}
