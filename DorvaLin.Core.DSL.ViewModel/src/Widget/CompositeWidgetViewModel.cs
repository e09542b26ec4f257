/*
 * Composite widget view models that stack their children with a vertical layouter. The generic
 * class initializes each child, then adds it. The non-generic class can opt out of visibility that
 * follows the children.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget
{
    using Core.DSL.Model.Widget.Definition;
    using Core.DSL.ViewModel.Widget.Layout.Layouter;

    public class CompositeWidgetViewModel<T> : Framework.Widget.Container.LayoutableContainerViewModel<T>
        where T : IBaseWidgetDefinition
    {
        /// <summary>
        /// One layouter instance per view model, so every read of Layouter returns the same object.
        /// </summary>
        protected readonly VerticalLayouter VerticalLayouter = new VerticalLayouter();
        public override Framework.Widget.Container.Layouter.ILayouter Layouter => VerticalLayouter;

        protected void AddChildWidget(Framework.Widget.WidgetViewModel widgetViewModel)
        {
            // The child is initialized with this widget's own definition and owner form.
            AddChildWidget(widgetViewModel, BaseDefinition, OwnerForm);
        }

        public void AddChildWidget(
            Framework.Widget.WidgetViewModel widgetViewModel,
            IBaseWidgetDefinition widgetDefinition,
            Framework.Form.IFormViewModel ownerForm)
        {
            // Initialization runs before the child joins the container.
            widgetViewModel.Initialize(widgetDefinition, ownerForm);
            AddChild(widgetViewModel, -1);
        }
    }

    public class CompositeWidgetViewModel : CompositeWidgetViewModel<IBaseWidgetDefinition>
    {
        public bool VisibleWhenNoVisibleChildrenPresented { get; set; }

        protected override void SetVisibilityBasedOnChildren()
        {
            // When set, the base logic is skipped and Visibility stays as it is.
            if (VisibleWhenNoVisibleChildrenPresented)
            {
                return;
            }

            base.SetVisibilityBasedOnChildren();
        }
    }
}
