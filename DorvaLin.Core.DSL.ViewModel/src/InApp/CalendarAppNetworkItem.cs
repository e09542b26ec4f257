/*
 * Presents a calendar view from the app network as a selectable item. Its title comes from the
 * view definition, and its color comes from the related in-app, or from the theme's color for that
 * in-app's id. When selected, it builds an initial navigation into the view's related app, passing
 * a CalendarFormParameter that carries the view's ViewGuid. Its reference combines the view id
 * with the parent group's id.
 */
using System;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Theming;
using Theme = DorvaLin.Core.Base.Theming.Theme;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	public class CalendarAppNetworkItem : IAppNetworkItem
	{
		private readonly INavigationDecisionService _navigationDecisionService;
		private readonly InAppDefinition _relatedInAppDefinition;
		private readonly AppNetworkViewItemDefinition _networkDefinition;

		public AppNetworkItemType Type => Reference.Type;
		public string Title => _networkDefinition.DisplayName ?? string.Empty;
		public ICrossImage Icon { get; }
		public Color Color => _relatedInAppDefinition.Color ?? Theme.Current.GetInAppColor(_relatedInAppDefinition.Id);
		public IGroupAppNetworkItem ParentGroup { get; }
		public AppNetworkItemReference Reference { get; }

		public CalendarAppNetworkItem(
			[NotNull] INavigationDecisionService navigationDecisionService,
			[NotNull] InAppDefinition relatedInAppDefinition,
			[NotNull] AppNetworkViewItemDefinition networkDefinition,
			[NotNull] IGroupAppNetworkItem parentGroup,
			[NotNull] ICrossImage icon)
		{
			_navigationDecisionService = navigationDecisionService;
			_relatedInAppDefinition = relatedInAppDefinition;
			_networkDefinition = networkDefinition;

			ParentGroup = parentGroup;

			Icon = icon;

			// parentGroup is dereferenced here, so passing null throws at construction.
			Reference = AppNetworkItemReference.CreateFromViewId(networkDefinition.Id, parentGroup.GroupId);
		}

		/// <summary>
		/// The request is built synchronously and wrapped in a completed task, so anything thrown
		/// while building it reaches the caller directly rather than as a faulted task.
		/// </summary>
		public System.Threading.Tasks.Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm)
		{
			return System.Threading.Tasks.Task.FromResult(
				_navigationDecisionService
					.CreateInAppInitialNavigationRequest(
						sourceForm,
						_networkDefinition.RelatedAppId,
						options =>
							options.WithFormParameters(
								parametersBuilder =>
									parametersBuilder.WithParameter(new CalendarFormParameter
									{
										ViewGuid = _networkDefinition.ViewGuid
									}))));
		}
	}
}
