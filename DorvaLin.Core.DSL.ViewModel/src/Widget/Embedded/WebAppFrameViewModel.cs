/*
 * Hosts an embedded web app in a form widget by supplying its base host class with definition
 * values, content looked up by the owning form's in-app id, and a startup URL built from the
 * definition. That URL comes from a script, or from a static string that is itself run as a script
 * unless it is absolute, and then gets its input fields substituted. When the definition asks for
 * a new tab and the URL is not hosted, the OS opens it instead. State is always the shared null
 * state.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Session;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.WebApp.Api;
using DorvaLin.Core.Framework.WebApp.Content;
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.Framework.WebApp.State;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
	public class WebAppFrameViewModel
		: WebAppHostViewModelBase<IWebAppFrameDefinition>
	{
		private readonly IWebAppContentRepository _webAppContentRepository;
		private readonly ISystemServices _systemServices;

		/// <summary>
		/// Taken from the owning form, so this is null while no form owns the widget.
		/// </summary>
		public override string InAppId => base.OwnerForm?.InAppId;


		public WebAppFrameViewModel(
			IBackendSession backendSession,
			IWebViewSecurityProvider webViewSecurityProvider,
			IMainThreadDispatcher mainThreadDispatcher,
			IWebAppApiFactory webAppApiFactory,
			IInAppDefinitionRepository inAppDefinitionRepository,
			IServerFeatureSet serverFeatureSet,
			IDeviceInfoProvider deviceInfoProvider,
			IWebAppContextFactory webAppContextFactory,
			IWebHostingSessionFactory webHostingSessionFactory,
			IWebAppContentRepository webAppContentRepository,
			ISystemServices systemServices,
			IApplicationStates applicationStates)

			: base(
				backendSession,
				webViewSecurityProvider,
				mainThreadDispatcher,
				webAppApiFactory,
				inAppDefinitionRepository,
				serverFeatureSet,
				deviceInfoProvider,
				webAppContextFactory, webHostingSessionFactory,
				applicationStates)
		{
			_webAppContentRepository = webAppContentRepository;
			_systemServices = systemServices;
		}

		protected override string DefinitionProductKey => Definition?.ProductKey;
		protected override string DefinitionHeight => Definition?.Height;
		protected override bool DefinitionRestEnabled => Definition?.RestEnabled ?? false;

		protected override IWebAppContent GetContent()
		{
			var inAppId = base.OwnerForm?.InAppId;
			// Without an in-app id there is nothing to look up, so no content is returned.
			if (String.IsNullOrEmpty(inAppId))
			{
				return null;
			}
			return _webAppContentRepository.GetInAppContent(inAppId);
		}

		protected override async Task<string> CreateDefinitionStartupUrlAsync(IContext context)
		{
			try
			{
				// A null Url gives a null startup URL; a script Url is evaluated directly, while a
				// static value may still be evaluated as script.
				var urlString = Definition?.Url != null
					? (Definition.Url.ContainsScript
						? await CreateStartupUrlFromScriptAsync(Definition.Url.Script)
						: await CreateStartupUrlFromStringAsync(Definition.Url.StaticValue))
					: null;

				if (!String.IsNullOrEmpty(urlString))
				{
					// Input fields are replaced only when a non-empty URL was produced.
					urlString = ReplaceInputFieldsInUrl(urlString, Definition.InputFields, context);
				}
				return urlString;
			}
			catch (Exception)
			{
				// Any failure while building or substituting yields a null startup URL instead of
				// throwing.
				return null;
			}
		}

		private async Task<string> CreateStartupUrlFromScriptAsync(ScriptProperty urlScriptProperty)
		{
			var scriptEvaluator = new ScriptPropertyEvaluator<string>(
				new ScriptContextProvider(() => OwnerForm.ScriptContext), urlScriptProperty);
			try
			{
				return await scriptEvaluator.GetValueAsync(string.Empty);
			}
			finally
			{
				// Unloading sits in finally so the evaluator is released even when evaluation
				// throws.
				scriptEvaluator.OnUnload();
			}
		}

		private async Task<string> CreateStartupUrlFromStringAsync(string urlString)
		{
			// Only a non-empty, non-absolute string with an owner form is tried as a script
			// expression; other strings are returned unchanged.
			if (!string.IsNullOrEmpty(urlString) 
				&& OwnerForm != null
				&& !IsAbsoluteUrl(urlString))
			{
				try
				{
					var result = await OwnerForm.ScriptContext
						.CreateScriptInstance(urlString)
						.Evaluate<string>()
						.GetAsync();

					if (!string.IsNullOrEmpty(result))
					{
						return result;
					}
				}
				catch (Exception)
				{
				}
			}
			// Script errors are swallowed and an empty result is ignored, so both fall back to the
			// raw string.
			return urlString;
		}

		protected override void SetUrl(string url, bool hosted)
		{
			if (!hosted
				&& Definition != null
				&& Definition.OpenInNewTab)
			{
				// Force OS to handle url
				_systemServices.OpenUrl(url);

				// Close host tab
				if (OwnerForm?.RootWidget == this)
				{
					// Dismissal is not awaited, so SetUrl returns before the form finishes
					// closing; a form is closed only when this widget is its root.
					OwnerForm.DismissAsync().Forget();
				}
			}
			else
			{
				// Hosted URLs, or definitions without OpenInNewTab, go to the one-argument
				// overload.
				SetUrl(url);
			}
		}

		protected override Color GetBackgroundColor()
		{
			// The form's color is used only when this widget is the form's root and the form has a
			// color; otherwise the base color applies.
			if (OwnerForm != null
				&& OwnerForm?.RootWidget == this)
			{
				if (OwnerForm.BackgroundColor.HasValue)
				{
					return OwnerForm.BackgroundColor.Value;
				}
			}
			return base.GetBackgroundColor();
		}

		public override IWebAppState State => WebAppNullState.Instance;
	}
}
