/*
 * Adds an opportunity positions list to edit forms whose record type is GWOPPORTUNITY. This
 * happens only when the form has no such list yet and the feature for edit forms already
 * containing it is unavailable. The list is placed before the roles-grouped link list if there is
 * one, else before the permissions widget. If neither is present, it goes at the end of the root
 * container through the base class helper.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.Opportunity;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	/// <summary>
	///     A form modifier which adds a <see cref="OpportunityPositionListViewModel" /> to Opportunity edit forms.
	/// </summary>
	[FormModifier]
	public class OpportunityEditFormModifier : FormModifier
	{
		private readonly IWidgetViewModelFactory _widgetViewModelFactory;
		private readonly IFeatureSet _featureSet;

		/// <inheritdoc />
		public OpportunityEditFormModifier(IWidgetViewModelFactory widgetViewModelFactory, IFeatureSet featureSet)
		{
			_widgetViewModelFactory = widgetViewModelFactory;
			_featureSet = featureSet;
		}

		/// <inheritdoc />
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			// Checking for an existing positions list keeps a second one from being added when the
			// form definition already declares it.
			if (formViewModel.GetRecordObjectTypeName() == (ObjectTypeName)"GWOPPORTUNITY"
			    && formViewModel.Mode == FormState.Edit
			    && !ContainsOpportunityPositionWidget(formViewModel)
			    && !_featureSet.OpportunitiesEditFormContainsPositionsWidget.IsAvailable)
			{
				AddOpportunityPositionWidget(formViewModel);
			}
		}

		private bool ContainsOpportunityPositionWidget(IFormViewModel formViewModel)
		{
			return formViewModel.FindWidgetByType<OpportunityPositionListViewModel>() != null;
		}

		/// <summary>
		///     Adds a <see cref="OpportunityPositionListViewModel" /> to the current form ViewModel. Added at the last place before
		///     permissions together with linkListGroupedByRolesViewModel
		/// </summary>
		/// <param name="formViewModel"></param>
		private void AddOpportunityPositionWidget(IFormViewModel formViewModel)
		{
			var definition = new OpportunityPositionsListDefinition
				{
					Caption = Strings.OpportunityPositionListDefaultCaption
				}
				;

			var widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(definition, formViewModel);

			// Each attempt returns true only when a widget of that type was found and the new list
			// was inserted. That is why the roles link list wins over permissions when both are
			// present.
			if (formViewModel.AddWidgetBeforeWidgetOfType<LinkListGroupedByRolesViewModel>(widgetViewModel))
			{
				return;
			}

			if (formViewModel.AddWidgetBeforeWidgetOfType<PermissionsViewModel>(widgetViewModel))
			{
				return;
			}

			// With the default position of -1, this becomes the last child of the root container,
			// or of the first container among a parts root's first children. The returned flag is
			// not checked, so other root types leave the form unchanged.
			AddWidgetToRootContainer(formViewModel, widgetViewModel);
		}
	}
}
