using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	/// <summary>
	///     Base implementation of <see cref="IFormModifier" />
	/// </summary>
	public abstract class FormModifier : IFormModifier
	{
		/// <inheritdoc cref="IFormModifier" />
		public abstract void OnAfterFormCreated(IFormViewModel formViewModel);

		/// <summary>
		///     Adds a <see cref="WidgetViewModel" /> as Child of the <see cref="IFormViewModel.RootWidget" />.<br />
		///     Actually this works for <see cref="IContainerViewModel" /> and <see cref="PartsViewModel" />
		///     (if one of its parts has a container as first child).
		/// </summary>
		protected bool AddWidgetToRootContainer(IFormViewModel formViewModel, WidgetViewModel widgetViewModelToAdd, int position = -1)
		{
			// A container root takes the widget directly at the given position; -1 is passed
			// through unchanged to AddChild.
			if (formViewModel.RootWidget is IContainerViewModel containerRootWidget)
			{
				containerRootWidget.AddChild(widgetViewModelToAdd, position);

				return true;
			}

			// For a parts root, only the first child of each part is checked, and the first of
			// those that is a container receives the widget; a later part's container is used only
			// when earlier parts start with a non-container.
			if (formViewModel.RootWidget is PartsViewModel partsRootWidget)
			{
				//We search for the first available container among the first children of the parts and use that for adding our widget
				var containerViewModel = partsRootWidget.PartHolders
					.Select(partHolder => partHolder.Part.Children.FirstOrDefault())
					.OfType<IContainerViewModel>()
					.FirstOrDefault();

				containerViewModel?.AddChild(widgetViewModelToAdd, position);

				// Returns false when no part starts with a container, so the caller can tell the
				// widget was not placed.
				return containerViewModel != null;
			}

			return false;
		}

		/// <summary>
		///     Add the widget to the beginning of the form content. It is placed above an existing fixed content.
		/// </summary>
		/// <param name="formViewModel">source form</param>
		/// <param name="widgetViewModelToAdd">widget to placed at content top</param>
		protected bool AddWidgetToFormTop(IFormViewModel formViewModel, WidgetViewModel widgetViewModelToAdd)
		{
			if (formViewModel.RootWidget is IContainerViewModel containerRootWidget)
			{
				containerRootWidget.AddChild(widgetViewModelToAdd, 0);

				return true;
			}

			// A fixed-content root has no child list, so the widget is stacked above the existing
			// fixed content in a new vertical layout instead.
			if (formViewModel.RootWidget is IFixedContentOwnerRootWidgetViewModel fixedContentRootWidget)
			{
				if (fixedContentRootWidget.FixedContent != null)
				{
					// Order matters: the new widget is added first so it ends up above the
					// previous fixed content.
					VerticalLayoutViewModel verticalLayoutViewModel = new VerticalLayoutViewModel();
					verticalLayoutViewModel.AddChild(widgetViewModelToAdd, -1);
					verticalLayoutViewModel.AddChild(fixedContentRootWidget.FixedContent, -1);
					fixedContentRootWidget.FixedContent = verticalLayoutViewModel;
				}
				else
				{
					fixedContentRootWidget.FixedContent = widgetViewModelToAdd;
				}

				return true;
			}

			// Any other root type is left untouched and false tells the caller nothing was added.
			return false;
		}

		#region Constructor

		/// <summary>
		///     Initializes a new instance of the <see cref="FormModifier" /> class.
		/// </summary>
		protected FormModifier()
		{
		}

		#endregion
	}
}
