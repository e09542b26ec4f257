/*
 * Read-state widget that shows a record's icon, centred, and binds its visibility and image to a
 * RecordIconViewModel through its own binding context.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

using Cirrious.MvvmCross.Binding.BindingContext;

using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.RecordIcon;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Summary.RecordIcon
{
    [WidgetViewFor(typeof(RecordIconViewModel), formState: FormState.Read)]
    public sealed class RecordIconView : ImageView, IBindingOwnerWidgetView
    {
        public RecordIconView(Context context) : base(context)
        {
            // Center shows the image at its intrinsic size in the middle of the view, without
            // scaling it to fit.
            SetScaleType(ScaleType.Center);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Each call creates a fresh binding context for the given view model, so the set below
            // binds against it.
            BindingContext = new MvxBindingContext(viewModel);

            var set = this.CreateBindingSet<RecordIconView, RecordIconViewModel>();

            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();
            // ImageView declares no CrossImage property, so the target is given by name and the
            // icon flows one way from the view model.
            set.Bind(this)
                .For("CrossImage")
                .To(vm => vm.Icon)
                .OneWay();

            set.Apply();
        }
    }
}
