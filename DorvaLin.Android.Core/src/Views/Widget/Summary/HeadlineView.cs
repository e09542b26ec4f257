/*
 * Presents a headline view model as a block whose content is a single renderable view drawn by a
 * headline renderer. The renderable view is built and installed once in the constructor.
 * SetBindings then creates the binding context on the given view model, binds visibility and block
 * style one way, applies the set, and finally hands the same view model to the renderable view as
 * its data context.
 */
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using IMvxLayoutInflater = Cirrious.MvvmCross.Binding.Droid.Views.IMvxLayoutInflater;

namespace DorvaLin.Android.Core.Views.Widget.Summary
{
    [WidgetViewFor(typeof(HeadlineViewModel))]
    public sealed class HeadlineView : BlockView, IBindingOwnerWidgetView
    {
        private readonly BindingOwnerRenderableView _renderableView;
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        
        public IMvxBindingContext BindingContext { get; set; }
        
        public HeadlineView(Context context) : base(context)
        {
            _renderableView = new BindingOwnerRenderableView(context)
            {
                Renderer = new HeadlineRenderer()
            };
            SetContentView(_renderableView);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The binding set created next resolves its source through this context, so the
            // context must be set before the set is created.
            BindingContext = new MvxBindingContext(viewModel);
            
            var bindingSet = this.CreateBindingSet<HeadlineView, HeadlineViewModel>();

            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            bindingSet.Bind(this).For(view => view.BlockStyle).To(vm => vm.BlockStyle).OneWay();
            
            bindingSet.Apply();

            // The renderer reads its data through the renderable view's own data context, not
            // through the bindings above.
            _renderableView.DataContext = viewModel;
        }
    }
}
