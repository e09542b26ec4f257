/*
 * Represents the top of the app network: a group with a fixed id, no parent, the localized app
 * selector title and the default group color.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	internal class RootGroupAppNetworkItem : GroupAppNetworkItem
	{
		internal const string RootGroupId = "root";

		public override bool IsRootGroup => true;

		public RootGroupAppNetworkItem(INavigationDecisionService navigationDecisionService, ICrossImage icon)
			: base(navigationDecisionService, null, RootGroupId, Strings.AppSelectorTitle, null, icon)
		{
		}

		/// <summary>
		/// Ignores sourceForm and requests the startup navigation. Failures come back as a faulted
		/// task wrapping the original exception.
		/// </summary>
		public override Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm)
		{
			try
			{
				return Task.FromResult(NavigationDecisionService.CreateStartupNavigationRequest());
			}
			catch (Exception exc)
			{
				return Task.FromException<NavigationRequest>(new InvalidAppNetworkNavigationException(exc));
			}
		}
	}
}
