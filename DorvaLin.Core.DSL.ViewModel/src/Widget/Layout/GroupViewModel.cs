/*
 * Wraps a group definition as a layoutable container with a caption and an optional action button.
 * Initialize fills the caption from the definition and sets the button's overflow icon name.
 * ApplyContext hands the definition's actions to the button once the base has applied the context.
 * OnUnload releases the button before the base teardown runs.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Group;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout
{
	public sealed class GroupViewModel : LayoutableContainerViewModel<IGroupDefinition>, IGroupViewModel
	{
		public string Caption { get; set; }

		public CommandActionButtonViewModel ActionButton { get; private set; }

		/// <summary>
		/// Offers Inline as the block style override for the group's children.
		/// </summary>
		protected override BlockStyle? ChildrenBlockStyleOverride => BlockStyle.Inline;

		/// <summary>
		/// Zero spacing, so the layouter puts no gap between grouped children.
		/// </summary>
		public override ILayouter Layouter { get; } = new VerticalLayouter { Spacing = 0d };

		public GroupViewModel(CommandActionButtonViewModel actionButton = null)
		{
			ActionButton = actionButton;
		}

		public override void Initialize()
		{
			// A caption set before Initialize is kept; a null Definition or Caption yields an
			// empty string.
			if (string.IsNullOrEmpty(Caption))
			{
				Caption = Definition?.Caption ?? string.Empty;
			}

			if (ActionButton != null)
			{
				ActionButton.OverflowIconName = "command_new";
			}
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);
		
			// Runs after the base call, so the button receives actions only once the container has
			// taken the new context.
			ActionButton?.SetActions(Definition.Actions, new FormCommandExecutionContext(OwnerForm, this));
		}

		public override void OnUnload()
		{
			ActionButton?.OnUnload();
			// Cleared so a later ApplyContext or OnUnload skips the released button.
			ActionButton = null;

			base.OnUnload();
		}
	}
}
