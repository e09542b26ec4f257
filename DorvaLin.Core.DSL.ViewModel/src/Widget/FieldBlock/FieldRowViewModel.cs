/*
 * A row container with the same vertical, zero-spacing Box layout that copies its own Disabled
 * state onto every child whenever its enablement condition changes.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.FieldBlock;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.FieldBlock
{
  public class FieldRowViewModel : LayoutableContainerViewModel<IFieldRowDefinition>
  {
    protected override BlockStyle? ChildrenBlockStyleOverride => BlockStyle.Box;

    public override ILayouter Layouter { get; } = new VerticalLayouter {Spacing = 0d};

    public FieldRowViewModel()
    {
      // Subscribed for the view model's lifetime; OnUnload removes the handler before the base
      // unload runs.
      EnabledAggregator.ValueChanged += OnEnabledChanged;
    }

    /// <summary>
    /// Children that were disabled on their own are overwritten with the row's state on each
    /// change.
    /// </summary>
    private void OnEnabledChanged(object sender, ConditionValueChangedArgs args)
    {
      foreach (var child in Children)
        child.Disabled = Disabled;
    }

    public override void OnUnload()
    {
      EnabledAggregator.ValueChanged -= OnEnabledChanged;
      base.OnUnload();
    }
  }
}
