/*
 * Shared availability and dispatch logic for the offline mark and unmark commands.
 * IsAvailableAsync checks, in order, the offline setting, the source object's kind, whether that
 * type may be favorized, and the object's current favourite state in the local backend. Each
 * subclass decides through IsAvailableForFavoriteState which state allows it to run. The
 * constructor wraps that check in a CommandTask, so CanExecute can answer without waiting.
 * ExecuteAsync runs the check again, then hands the resolved data or view object to the subclass's
 * Execute hooks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Command.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	public abstract class OfflineMarkUnmarkCommandHandlerBase : CommandHandler, ICommandHandlerWithConditionalAvailability
	{
		private readonly ISettings _settings;
		private readonly IFavorizingService _favorizingService;
		protected readonly IFavorizingHandler FavorizingHandler;
		private readonly ILocalBackend _localBackend;
		private readonly IFeatureSet _featureSet;
		private readonly IDataObjectRepository _dataObjectRepository;
		/// <summary>
		/// Built in the constructor around IsAvailableAsync; CanExecute and CheckAvailabilityAsync
		/// both read availability through it.
		/// </summary>
		private readonly CommandTask<bool> _isAvailableTask;

		protected abstract bool IsAvailableForFavoriteState(bool isCurrentFavorite);

		protected OfflineMarkUnmarkCommandHandlerBase(
			[NotNull] ISettings settings,
			[NotNull] IFavorizingService favorizingService,
			[NotNull] IFavorizingHandler favorizingHandler,
			[NotNull] ILocalBackend localBackend,
			[NotNull] IFeatureSet featureSet,
			[NotNull] IDataObjectRepository dataObjectRepository)
		{
			_settings = settings;
			_favorizingService = favorizingService;
			FavorizingHandler = favorizingHandler;
			_localBackend = localBackend;
			_featureSet = featureSet;
			_dataObjectRepository = dataObjectRepository;

			_isAvailableTask = new CommandTask<bool>(this, IsAvailableAsync);
		}

		[ItemCanBeNull]
		public Task<bool> CheckAvailabilityAsync()
		{
			return _isAvailableTask.GetResultAsync();
		}

		public override CommandCanExecuteState CanExecute()
		{
			// Until the wrapped check has produced a value, the command reports Indeterminate
			// rather than guessing executable or not.
			if (!_isAvailableTask.TryGetResult(out bool isAvailable))
			{
				return CommandCanExecuteState.Indeterminate;
			}

			return isAvailable ? CommandCanExecuteState.Executable : CommandCanExecuteState.NotExecutable;
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// Availability is evaluated afresh by calling IsAvailableAsync directly rather than
			// through _isAvailableTask, so execution uses the current state.
			if (!await IsAvailableAsync())
			{
				return CommandResult.Failure;
			}

			// A complete data object accessor takes precedence over a view object; the data object
			// is loaded through the repository before the subclass acts on it.
			if (ExecutionContext.TryGetSourceObject(out ICompleteCoreDataObjectAccessor completeCoreDataObjectAccessor))
			{
				var coreDataObject = await completeCoreDataObjectAccessor.GetAsync(_dataObjectRepository);
				await ExecuteForCoreDataObjectAsync(coreDataObject);
				return CommandResult.Success;
			}

			if (ExecutionContext.TryGetSourceObject(out ICoreViewObject coreViewObject))
			{
				await ExecuteForCoreViewObjectAsync(coreViewObject);
				return CommandResult.Success;
			}

			// Reached when the context holds neither source kind; nothing is changed.
			return CommandResult.Failure;
		}

		private async Task<bool> IsAvailableAsync()
		{
			// With offline mode switched off, neither mark nor unmark is ever available, whatever
			// the source object.
			if (!_settings.OfflineEnabled.Value)
			{
				return false;
			}

			if (ExecutionContext.TryGetSourceObject(out ICoreDataObject dataObject))
			{
				// Records flagged by the appointment IsSyncRecord field are excluded before any
				// backend lookup is made.
				if (dataObject[FieldNames.Appointment.IsSyncRecord].GetValue<bool>())
				{
					return false;
				}

				if (!_favorizingService.CanFavorizeDataObject(dataObject.ObjectTypeName))
				{
					return false;
				}

				var isCurrentFavorite = await GetFavoriteStateAsync(dataObject);
				return IsAvailableForFavoriteState(isCurrentFavorite);
			}

			if (ExecutionContext.TryGetSourceObject(out ICoreViewObject viewObject))
			{
				// View objects also need the OfflineViews feature; data objects do not check it.
				if (!_featureSet.OfflineViews.IsAvailable || !_favorizingService.CanFavorizeViewObject(viewObject.ObjectTypeName))
				{
					return false;
				}

				var isCurrentFavorite = await GetFavoriteStateAsync(viewObject);
				return IsAvailableForFavoriteState(isCurrentFavorite);
			}

			// No recognised source object means the command is unavailable.
			return false;
		}

		/// <summary>
		/// Converts the backend's favorization state to a bool. A BackendException yields false, so
		/// a failed lookup leaves mark available and unmark unavailable.
		/// </summary>
		private async Task<bool> GetFavoriteStateAsync(ICoreDataObject coreDataObject)
		{
			try
			{
				var favorizationState = await _localBackend.GetDataObjectFavorizationState(coreDataObject.ObjectTypeName, coreDataObject.GGUID);
				return favorizationState.ToIsFavorite();
			}
			catch (BackendException)
			{
				return false;
			}
		}

		/// <summary>
		/// Same contract as the data-object overload, but reads IsFavorite from the view object
		/// loaded from the local backend.
		/// </summary>
		private async Task<bool> GetFavoriteStateAsync(ICoreViewObject coreViewObject)
		{
			try
			{
				var viewObject = await _localBackend.GetViewObject(coreViewObject.ObjectTypeName, coreViewObject.GGUID);

				return viewObject.IsFavorite;
			}
			catch (BackendException)
			{
				return false;
			}
		}

		protected abstract Task ExecuteForCoreDataObjectAsync(ICoreDataObject coreDataObject);

		protected abstract Task ExecuteForCoreViewObjectAsync(ICoreViewObject coreViewObject);
	}
}
