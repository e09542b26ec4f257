/*
 * Builds a selector entry that, when chosen, fetches one stored record by object type name and
 * guid, then turns it into a navigation request that opens it. CreateNavigationRequestAsync first
 * awaits GetCoreDataObjectAsync, which resolves the type through the object type repository and
 * loads the record. It then exports that record as the main context and picks the intent through
 * GetIntent. Any failure inside that flow reaches the caller as an
 * InvalidAppNetworkNavigationException, some of them carrying a user-facing message.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Theming;
using Theme = DorvaLin.Core.Base.Theming.Theme;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	/// <summary>
	/// Selector entry that opens one saved record, loading it first.
	/// </summary>
	internal class RecordAppNetworkItem : IAppNetworkItem
	{
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IDataObjectRepository _dataObjectRepository;
		private readonly INavigationDecisionService _navigationDecisionService;
		private readonly InAppDefinition _relatedInAppDefinition;
		private readonly AppNetworkRecordItemDefinition _networkDefinition;

		/// <summary>
		/// Derived from Reference, so it always matches the kind that CreateFromRecordId assigned
		/// in the constructor.
		/// </summary>
		public AppNetworkItemType Type => Reference.Type;
		public string Title => _networkDefinition.DisplayName ?? string.Empty;
		public ICrossImage Icon { get; }
		/// <summary>
		/// An explicit colour on the related in-app wins; otherwise the theme picks one from that
		/// in-app's id.
		/// </summary>
		public Color Color => _relatedInAppDefinition.Color ?? Theme.Current.GetInAppColor(_relatedInAppDefinition.Id);
		public IGroupAppNetworkItem ParentGroup { get; }
		public AppNetworkItemReference Reference { get; }

		public RecordAppNetworkItem(
			[NotNull] IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			[NotNull] IDataObjectRepository dataObjectRepository,
			[NotNull] INavigationDecisionService navigationDecisionService,
			[NotNull] InAppDefinition relatedInAppDefinition,
			[NotNull] AppNetworkRecordItemDefinition networkDefinition,
			[NotNull] IGroupAppNetworkItem parentGroup,
			[NotNull] ICrossImage icon)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_dataObjectRepository = dataObjectRepository;
			_navigationDecisionService = navigationDecisionService;
			_relatedInAppDefinition = relatedInAppDefinition;
			_networkDefinition = networkDefinition;

			ParentGroup = parentGroup;

			Icon = icon;

			// Keyed by record id plus parent group id, so the same record listed under two groups
			// yields distinct references.
			Reference = AppNetworkItemReference.CreateFromRecordId(networkDefinition.Id, parentGroup.GroupId);
		}

		/// <summary>
		/// Being async, every failure arrives as a faulted task on await, never as a synchronous
		/// throw from the call itself.
		/// </summary>
		public async Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm)
		{
			try
			{
				// The record must be loaded before navigating, since both the exported context and
				// the intent depend on it.
				var coreDataObject = await GetCoreDataObjectAsync();

				// The record is exported both as the main item and as the only mass-data entry.
				var contextItemToExport = new DataObjectWithCustomMassDataContextItem(new[] { coreDataObject }, coreDataObject);

				var intent = GetIntent(coreDataObject);

				// Flagged as app navigation; the exported context hands over the already loaded
				// record, so the target does not fetch it again here.
				return _navigationDecisionService
						.CreateNavigationRequest(
							sourceForm,
							intent,
							new NavigationOptions()
								.WithFlag(NavigationFlags.AppNavigation)
								.WithExportedContext(context => context.ExportMain(contextItemToExport)));
			}
			catch (InvalidAppNetworkNavigationException)
			{
				// Rethrown unchanged so the DisplayMessage set in GetCoreDataObjectAsync survives
				// instead of being nested inside a second exception without one.
				throw;
			}
			catch (Exception exc)
			{
				// Anything else, including a throw from the navigation service or an unmapped load
				// error, is wrapped with no display message.
				throw new InvalidAppNetworkNavigationException(exc);
			}
		}

		private async Task<ICoreDataObject> GetCoreDataObjectAsync()
		{
			ObjectType objectType;

			// An unknown object type is reported to the user as missing permission, with no inner
			// exception.
			if (!_objectTypeDefinitionRepository.TryGetObjectType(_networkDefinition.ObjectTypeName, out objectType))
				throw new InvalidAppNetworkNavigationException { DisplayMessage = Strings.ErrorMessageNoPermission };

			try
			{
				// Only the three exceptions below get specific messages; anything else propagates
				// and is wrapped by the caller.
				return await _dataObjectRepository.GetAsync(objectType, _networkDefinition.Guid);
			}
			catch (NoConnectionException noConnectionException)
			{
				throw new InvalidAppNetworkNavigationException(noConnectionException) { DisplayMessage = Strings.ErrorMessageRequireInternetConnection };
			}
			catch (OfflineNotFoundException offlineNotFoundException)
			{
				throw new InvalidAppNetworkNavigationException(offlineNotFoundException) { DisplayMessage = Strings.ErrorMessageDataNotAvailableOffline };
			}
			catch (NotFoundException notFoundException)
			{
				// A record that cannot be found online gets the link navigation message, distinct
				// from the offline case above.
				throw new InvalidAppNetworkNavigationException(notFoundException) { DisplayMessage = Strings.ErrorMessageNavigateToLink };
			}
		}

		private IntentProperty GetIntent(ICoreDataObject coreDataObject)
		{
			// Reports open through their own intent; every other object type opens the record with
			// its list.
			var intent = coreDataObject.ObjectTypeName == ObjectTypeNames.Report
				? "smartdesign.report.base.OpenReport"
				: "smartdesign.base.OpenRecordWithList";

			return new IntentProperty(intent);
		}
	}
}
