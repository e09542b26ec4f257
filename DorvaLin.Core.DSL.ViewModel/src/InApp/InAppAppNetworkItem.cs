/*
 * Wraps a single in-app definition as a selectable item of the app network. Title and color come
 * from the definition, falling back to an empty title or to the theme's color for the in-app id.
 * The reference pairs the in-app id with the parent group's id. Selecting the item asks the
 * navigation decision service for the in-app's initial navigation, flagged by the kind of in-app.
 */
using System;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Theming;
using Theme = DorvaLin.Core.Base.Theming.Theme;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	internal class InAppAppNetworkItem : IAppNetworkItem
	{
		private readonly INavigationDecisionService _navigationDecisionService;
		private readonly InAppDefinition _inAppDefinition;

		public AppNetworkItemType Type => Reference.Type;
		public string Title => _inAppDefinition.Name ?? string.Empty;
		public ICrossImage Icon { get; }
		public Color Color => _inAppDefinition.Color ?? Theme.Current.GetInAppColor(_inAppDefinition.Id);
		public IGroupAppNetworkItem ParentGroup { get; }
		public AppNetworkItemReference Reference { get; }

		public InAppAppNetworkItem(
			[NotNull] INavigationDecisionService navigationDecisionService,
			[NotNull] InAppDefinition inAppDefinition,
			[NotNull] IGroupAppNetworkItem parentGroup,
			[NotNull] ICrossImage icon)
		{
			_navigationDecisionService = navigationDecisionService;
			_inAppDefinition = inAppDefinition;

			ParentGroup = parentGroup;

			Icon = icon;

			// parentGroup is read here, so it must be non-null at construction.
			Reference = AppNetworkItemReference.CreateFromInAppId(inAppDefinition.Id, parentGroup.GroupId);
		}

		public System.Threading.Tasks.Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm)
		{
			try
			{
				// The app selection in-app is marked as a root group (selector) navigation; every other
				// in-app as an app navigation.
				var navigationFlags = string.Equals(_inAppDefinition.Id, "smartdesign.appselection") ? NavigationFlags.RootGroupNavigation : NavigationFlags.AppNavigation;
				return System.Threading.Tasks.Task.FromResult(
					_navigationDecisionService
						.CreateInAppInitialNavigationRequest(
							sourceForm,
							_inAppDefinition.Id,
							options => options.WithFlag(navigationFlags)));
			}
			catch (Exception exc)
			{
				// Any failure while building the request comes back as a faulted task holding an
				// InvalidAppNetworkNavigationException, with the original error as its inner
				// exception. Awaiting callers therefore see that single exception type.
				return System.Threading.Tasks.Task.FromException<NavigationRequest>(new InvalidAppNetworkNavigationException(exc));
			}
		}
	}
}
