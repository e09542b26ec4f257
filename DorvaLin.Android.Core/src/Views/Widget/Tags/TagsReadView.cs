/*
 * Shows a list of tags inside a block in read mode. The constructor wraps one renderable view,
 * which draws with a tags renderer, as the block's content. SetBindings builds a binding context
 * from the view model, binds the block's visibility, style, caption and action properties one way,
 * applies the set, and then passes the same context to the renderable view. SetBindings relies on
 * the field the constructor fills.
 */
namespace DorvaLin.Android.Core.Views.Widget.Tags
{
    using global::Android.Content;
    using global::Android.Views;

    using Cirrious.MvvmCross.Binding.BindingContext;

    using DorvaLin.Android.Core.Rendering.View;
    using DorvaLin.Android.Core.Views.Bindable;
    using DorvaLin.Android.Core.Views.Custom;
    using DorvaLin.Core.DSL.Model.Form;
    using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
    using DorvaLin.Core.Framework.Widget;
    using DorvaLin.Core.Framework.Widget.View;

    /// <summary>
    /// Read-state counterpart of TagsEditView, registered for FormState.Read; it has no input line
    /// and no selector.
    /// </summary>
    [WidgetViewFor(typeof(TagsViewModel), formState: FormState.Read)]
    public sealed class TagsReadView : BlockView, IBindingOwnerWidgetView
    {
        /// <summary>
        /// Kept as a field so SetBindings can attach it to the binding context built there.
        /// </summary>
        private readonly BindableRenderableView _renderableView;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public TagsReadView(Context context) : base(context)
        {
            // Unlike the edit view there is no container, so the renderable view is the block's
            // whole content.
            _renderableView = new BindableRenderableView(context) { Renderer = new TagsRenderer() };
            SetContentView(_renderableView);
        }
        
        public IMvxBindingContext BindingContext { get; set; }
        
        public void SetBindings(WidgetViewModel viewModel)
        {
            // Created first, since the binding set built next binds against this view's
            // BindingContext.
            BindingContext = new MvxBindingContext(viewModel);

            var bindingSet = this.CreateBindingSet<TagsReadView, TagsViewModel>();

            // The view model value passes through the converter named "Visibility" before it
            // reaches the view.
            bindingSet.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            bindingSet.Bind(this)
                .For(view => view.BlockStyle)
                .To(vm => vm.BlockStyle)
                .OneWay();

            bindingSet.Bind(this)
                .For(view => view.Caption)
                .To(vm => vm.Caption)
                .OneWay();

            // The block action is the display-all-tags command; its visibility, icon and command
            // all come from the view model.
            bindingSet.Bind(this)
                .For(view => view.ActionVisible)
                .To(vm => vm.DisplayAllTagsActionVisible)
                .OneWay();
            bindingSet.Bind(this)
                .For(view => view.ActionIcon)
                .To(vm => vm.DisplayAllTagsActionIcon)
                .OneWay();
            bindingSet.Bind(this)
                .For(view => view.ActionCommand)
                .To(vm => vm.DisplayAllTagsActionCommand)
                .OneWay();

            // None of the bindings above update the view until the set is applied.
            bindingSet.Apply();
            
            // The renderer is attached after Apply so it uses the same binding context as the
            // block.
            _renderableView.AttachToBindingContext(BindingContext);
        }
    }
}
