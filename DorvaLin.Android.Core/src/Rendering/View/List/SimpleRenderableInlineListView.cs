/*
 * Android view for a simple inline list widget that binds itself to its view model through
 * MvvmCross. SetBindings creates the binding context and binds the renderer, separator and
 * highlighting flags onto the view, and the items and selection command onto its adapter. Item
 * views created afterwards read those values, and the bindings are cleared when the view leaves
 * the window.
 */
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using System.Linq.Expressions;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Rendering.ViewModel;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using _Microsoft.Android.Resource.Designer;
using Color = Android.Graphics.Color;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    [WidgetViewFor(typeof(SimpleRenderableInlineListViewModel))]
    public class SimpleRenderableInlineListView : RenderableInlineListViewBase<IRenderer>, IBindingOwnerWidgetView
    {
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Read each time an item view is created, so a change affects only items created
        /// afterwards.
        /// </summary>
        public bool ItemHighlightingEnabled
        {
            get;
            set;
        }

        public SimpleRenderableInlineListView(Context context)
            : base(context)
        {
        }

        protected override RenderableListItemView CreateListItemView()
        {
            // With highlighting on, items use the list item background drawable and ignore the
            // renderer's background; otherwise they get a transparent background. Items are
            // clickable only if the adapter has a selection command at the moment they are
            // created.
            var itemView = new RenderableListItemView(Context)
            {
                Background = ItemHighlightingEnabled ? ContextCompat.GetDrawable(Context, Resource.Drawable.ListWidgetItemBackground) : new ColorDrawable(Color.Transparent),
                Clickable = (Adapter?.ItemSelectedCommand != null),
                IgnoreRendererBackground = ItemHighlightingEnabled
            };

            return itemView;
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Create a new binding context in this view and assign it the current view model
            BindingContext = new MvxBindingContext(viewModel);

            // Create a bind set and define that it should use our binding context
            MvxFluentBindingDescriptionSet<SimpleRenderableInlineListView, SimpleRenderableInlineListViewModel> bindings = this.CreateBindingSet<SimpleRenderableInlineListView, SimpleRenderableInlineListViewModel>();

            // Perform the desired bindings
            bindings.Bind(this).For(view => view.ListRenderer).To(vm => vm.ListRenderer).OneWay();
            bindings.Bind(this).For(view => view.ItemSeparatorsVisible).To(vm => vm.ItemSeparatorsVisible).OneWay();
            bindings.Bind(this).For(view => view.ItemHighlightingEnabled).To(vm => vm.ItemHighlightingEnabled).OneWay();

            bindings.Bind(Adapter).For(view => view.ItemsSource).To(vm => vm.Items).OneWay();
            bindings.Bind(Adapter).For(view => view.ItemSelectedCommand).To(vm => vm.ItemSelectedCommand).OneWay();

            // Apply the bindings
            bindings.Apply();
        }

        protected override void OnDetachedFromWindow()
        {
            // Clearing before the base call stops binding updates from reaching a detached view.
            // The null check covers a view that was never bound.
            BindingContext?.ClearAllBindings();
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// Items get no bindings of their own.
        /// </summary>
        protected override void CreateItemBindings(RenderableListItemView listItemView)
        {
        }
    }
}
