/*
 * A nested app-network group built from a group item definition, which supplies its id, display
 * name and color.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	internal class SubGroupAppNetworkItem : GroupAppNetworkItem
	{
		public override bool IsRootGroup => false;

		public SubGroupAppNetworkItem(
			[NotNull] INavigationDecisionService navigationDecisionService,
			[NotNull] IGroupAppNetworkItem parentGroup,
			[NotNull] AppNetworkGroupItemDefinition groupItemDefinition,
			[NotNull] ICrossImage icon)
			: base(navigationDecisionService, parentGroup, groupItemDefinition.Id, groupItemDefinition.DisplayName, groupItemDefinition.Color, icon)
		{
		}

		/// <summary>
		/// Selecting the group requests a subgroup navigation whose form receives an
		/// AppSelectorFormParameter wrapping this instance, which hands this group to the opened
		/// form. Failures come back as a faulted task wrapping the original exception.
		/// </summary>
		public override Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm)
		{
			try
			{
				return Task.FromResult(
					NavigationDecisionService
						.CreateSubGroupNavigationRequest(
							sourceForm,
							options =>
								options.WithFormParameters(
									parameters =>
										parameters.WithParameter(new AppSelectorFormParameter(this)))));
			}
			catch (Exception exc)
			{
				return Task.FromException<NavigationRequest>(new InvalidAppNetworkNavigationException(exc));
			}
		}
	}
}
