/*
 * The read-state default list view for SimpleRenderableListViewModel. It creates clickable item
 * views with the list item background. SetBindings binds the renderer, separator visibility, items
 * and selection command one way from the view model, using an MvvmCross binding set. Item views
 * get no bindings of their own.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using AndroidX.Core.Content;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Rendering.ViewModel;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    /// <summary>
    /// The attribute ties this view to the view model type, FormState.Read and FormStyle.Default.
    /// </summary>
    [WidgetViewFor(typeof(SimpleRenderableListViewModel), FormState.Read, FormStyle.Default)]
    public sealed class SimpleRenderableListView : BindingOwnerRenderableListViewBase<IRenderer>
    {
        public SimpleRenderableListView(Context context)
            : base(context)
        {
            // Item separators and rendering come from bindings, and the vertical scrollbar is
            // simply hidden.
            VerticalScrollBarEnabled = false;
        }

        protected override RenderableListItemView CreateListItemView()
        {
            return new RenderableListItemView(Context)
            {
                Background = ContextCompat.GetDrawable(Context, Resource.Drawable.ListWidgetItemBackground),
                Clickable = true
            };
        }

        public override void SetBindings(WidgetViewModel viewModel)
        {
            // Each call builds a new binding context whose data context is the given view model.
            // The bindings below resolve against it.
            BindingContext = new MvxBindingContext(viewModel);

            var bindingSet = this.CreateBindingSet<SimpleRenderableListView, SimpleRenderableListViewModel>();

            bindingSet.Bind(this)
                .For(view => view.ListRenderer)
                .To(vm => vm.ListRenderer)
                .OneWay();

            bindingSet.Bind(this)
                .For(view => view.ItemSeparatorsVisible)
                .To(vm => vm.ItemSeparatorsVisible)
                .OneWay();

            // Adapter comes from the base class. One-way binding means collection changes flow
            // from the view model to the adapter only.
            bindingSet.Bind(Adapter)
                .For(view => view.ItemsSource)
                .To(vm => vm.Items)
                .OneWay();

            bindingSet.Bind(Adapter)
                .For(view => view.ItemSelectedCommand)
                .To(vm => vm.ItemSelectedCommand)
                .OneWay();

            // Until Apply runs, none of the bindings declared above take effect.
            bindingSet.Apply();
        }

        protected override void CreateItemBindings(RenderableListItemView listItemView)
        {
            // Do nothing.
        }
    }
}
