/*
 * Lets a data record or view item be marked or unmarked for offline use through the favorizing
 * service, and keeps the command's label and icon in step with that mark. Availability,
 * can-execute and execute all share one check: offline support must be enabled, and the source
 * object must be favorizable. The source is tried first as a data object and then as a view
 * object. InitializeCustomContentAsync must run before the label and icon mean anything, because
 * it caches the source object and its current mark and subscribes to change events. Those events
 * update the cached mark and raise CustomContentChanged on the main thread, and Unload detaches
 * the subscribed handler.
 */
using System.Threading;
using System.Threading.Tasks;
using System;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Sync;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Command handler that toggles the offline availability of
    /// ExecutionContext.SourceObject
    /// </summary>
    [HandlerForCommand("dorvalin.internal.toggle_offline")]
    [HandlerForCommand("smartdesign.base.menuitem_mark_offline")]
    public class ToggleOfflineAvailableCommandHandler :
        CommandHandler,
        ICommandHandlerWithConditionalAvailability,
        ICommandHandlerWithCustomContentInitializer,
        ICommandHandlerWithCustomContent
    {
        #region Fields

        private readonly IOfflineManager _offlineManager;
        private readonly IFavorizingHandler _favorizingHandler;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Cached mark used for the label and icon. It stays null until initialization reads a
        /// state, and while it is null the icon is null and the label is empty, except for the
        /// radial menu command id.
        /// </summary>
        private bool? _customContentCurrentlyIsMarked;
        /// <summary>
        /// Only one of these two fields is set during initialization, depending on the kind of
        /// source object found. A non-null value also tells Unload which event handler to detach.
        /// </summary>
        private ICoreDataObject _customContentCurrentCoreDataObject;
        private ICoreViewObject _customContentCurrentCoreViewObject;

        #endregion

        #region Constructors

        public ToggleOfflineAvailableCommandHandler(IOfflineManager offlineManager,
                                                    IFavorizingHandler favorizingHandler,
                                                    IDataObjectRepository dataObjectRepository,
                                                    IMainThreadDispatcher mainThreadDispatcher)
        {
            _offlineManager = offlineManager;
            _favorizingHandler = favorizingHandler;
            _dataObjectRepository = dataObjectRepository;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        #endregion

        #region ICommandHandlerWithConditionalAvailability

        /// <summary>
        /// Runs the same synchronous check as CanExecute and wraps its result in an already
        /// completed task.
        /// </summary>
        public Task<bool> CheckAvailabilityAsync()
        {
            return Task.FromResult(IsAvailable());
        }

        private bool IsAvailable()
        {
            if (!_offlineManager.Enabled)
            {
                return false;
            }

            // Data objects are tried before view objects, so a source that can supply both is
            // judged as a data object.
            if (ExecutionContext.TryGetSourceObject(out ICoreDataObject dataObject))
            {
                return _favorizingHandler.IsFavorizable(dataObject);
            }

            if (ExecutionContext.TryGetSourceObject(out ICoreViewObject viewObject))
            {
                return _favorizingHandler.IsFavorizable(viewObject);
            }

            return false;
        }

        #endregion

        #region ICommandHandler

        public override CommandCanExecuteState CanExecute()
        {
            return IsAvailable() ? CommandCanExecuteState.Executable : CommandCanExecuteState.NotExecutable;
        }

        public async override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // Availability is checked again at execution time, so a disabled offline manager
            // yields Failure without calling the favorizing service.
            if (!IsAvailable())
            {
                return CommandResult.Failure;
            }

            // Execution resolves the source through a complete data object accessor that is loaded
            // from the repository, not through the ICoreDataObject used by the availability check.
            if (ExecutionContext.TryGetSourceObject(out ICompleteCoreDataObjectAccessor dataObjectAccessor))
            {
                var dataObject = await dataObjectAccessor.GetAsync(_dataObjectRepository);
                // If loading returns null, the command ends with Failure and nothing is toggled.
                if (dataObject == null)
                {
                    // Should not happen
                    return CommandResult.Failure;
                }

                return await ToggleOfflineAvailableAsync(dataObject,
                                                         _favorizingHandler.GetFavorizationStateAsync,
                                                         _favorizingHandler.Favorize,
                                                         _favorizingHandler.Unfavorize);
            }
            else if (ExecutionContext.TryGetSourceObject(out ICoreViewObject viewObject))
            {
                return await ToggleOfflineAvailableAsync(viewObject,
                                                         _favorizingHandler.GetFavorizationStateAsync,
                                                         _favorizingHandler.Favorize,
                                                         _favorizingHandler.Unfavorize);
            }

            return CommandResult.Failure;
        }

        /// <summary>
        /// Works for both data and view objects, and the current state picks the action. For
        /// example, NotFavorized calls markFunc and returns Success, Favorized calls unmarkFunc and
        /// returns Success, and any other state returns Failure without change.
        /// </summary>
        private async Task<CommandResult> ToggleOfflineAvailableAsync<T>(T item,
                                                                         Func<T, Task<FavorizationState>> getStateFunc,
                                                                         Func<T, Task> markFunc,
                                                                         Func<T, Task> unmarkFunc)
        {
            var state = await getStateFunc(item);
            switch (state)
            {
                case FavorizationState.NotFavorized:
                    await markFunc(item);
                    return CommandResult.Success;
                case FavorizationState.Favorized:
                    await unmarkFunc(item);
                    return CommandResult.Success;
                default:
                    return CommandResult.Failure;
            }
        }

        #endregion

        #region ICommandHandlerWithCustomContent

        /// <summary>
        /// Both flags are always true, so callers always read CustomLabel and CustomIcon. Those two
        /// are recomputed from the cached mark on every access.
        /// </summary>
        public bool HasCustomLabel => true;

        public string CustomLabel => GetCustomLabel();

        public bool HasCustomIcon => true;

        public CrossIcon CustomIcon => GetCustomIcon();

        public event EventHandler CustomContentChanged;

        /// <summary>
        /// Subscribes to the change event that matches the source object kind. The cached mark is
        /// replaced only when a state was actually read, so a source of neither kind leaves it
        /// unchanged.
        /// </summary>
        public async Task InitializeCustomContentAsync()
        {
            FavorizationState? customContentCurrentlyIsMarked = null;
            if (ExecutionContext.TryGetSourceObject(out ICoreDataObject coreDataObject))
            {
                _customContentCurrentCoreDataObject = coreDataObject;
                customContentCurrentlyIsMarked = await _favorizingHandler.GetFavorizationStateAsync(coreDataObject);

                _favorizingHandler.DataObjectFavoriteChanged += OnDataObjectFavoriteChanged;
            }
            else if (ExecutionContext.TryGetSourceObject(out ICoreViewObject coreViewObject))
            {
                _customContentCurrentCoreViewObject = coreViewObject;
                customContentCurrentlyIsMarked = await _favorizingHandler.GetFavorizationStateAsync(coreViewObject);

                _favorizingHandler.ViewFavoriteChanged += OnViewFavoriteChanged;
            }

            if (customContentCurrentlyIsMarked != null)
            {
                // The state is reduced to a bool through ToIsFavorite before it is cached, which
                // is the form the label and icon logic compares against.
                _customContentCurrentlyIsMarked = customContentCurrentlyIsMarked.Value.ToIsFavorite();
            }
        }

        private string GetCustomLabel()
        {
            // The radial menu command id always gets the same toggle label, whatever the mark
            // state.
            if (Definition?.Id == "smartdesign.base.menuitem_mark_offline")
            {
                return Strings.RadialMenuToggleOffline;
            }
            if (_customContentCurrentlyIsMarked == true)
            {
                return Strings.OfflineAvailableUnmarkItemLabel;
            }
            else if (_customContentCurrentlyIsMarked == false)
            {
                return Strings.OfflineAvailableMarkItemLabel;
            }
            // Reached when no mark has been cached yet, for example before initialization or when
            // the source was neither kind of object.
            return string.Empty;
        }

        private CrossIcon GetCustomIcon()
        {
            // No icon is shown until a mark is cached. This early return also means the throwing
            // branches below are not reached, since the mark is then either true or false.
            if (_customContentCurrentlyIsMarked == null)
            {
                return null;
            }

            // The radial menu command uses platform icons and the other ids use mobile internal
            // icons. In both cases the unmark icon is chosen when the item is currently marked.
            if (Definition?.Id == "smartdesign.base.menuitem_mark_offline")
            {
                if (_customContentCurrentlyIsMarked == true)
                {
                    return CrossCraftyCommandIcons.GetPlatformIcon("unmark_offline.radialmenu");
                }
                else if (_customContentCurrentlyIsMarked == false)
                {
                    return CrossCraftyCommandIcons.GetPlatformIcon("mark_offline.radialmenu");
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }

            if (_customContentCurrentlyIsMarked == true)
            {
                return CrossCraftyCommandIcons.GetMobileInternalIcon("unmark-offline");
            }
            else if (_customContentCurrentlyIsMarked == false)
            {
                return CrossCraftyCommandIcons.GetMobileInternalIcon("mark-offline");
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Ignores the event when no data object was cached, when the event carries no object, or
        /// when its object is not equivalent to the cached one.
        /// </summary>
        private void OnDataObjectFavoriteChanged(FavoriteStateChangedEventArgs<ICoreDataObject> eventArgs)
        {
            if (_customContentCurrentCoreDataObject == null)
            {
                return;
            }

            if (eventArgs.Object == null)
            {
                return;
            }

            if (!_customContentCurrentCoreDataObject.IsEquivalentTo(eventArgs.Object))
            {
                return;
            }

            UpdateCustomContent(eventArgs.NewState);
        }

        private void OnViewFavoriteChanged(FavoriteStateChangedEventArgs<ICoreViewObject> eventArgs)
        {
            if (_customContentCurrentCoreViewObject == null)
            {
                return;
            }

            if (eventArgs.Object == null)
            {
                return;
            }

            // View objects are matched by object type and GGUID together, so an equal GGUID on a
            // different object type does not update this command.
            if (_customContentCurrentCoreViewObject.ObjectType != eventArgs.Object.ObjectType ||
                _customContentCurrentCoreViewObject.GGUID != eventArgs.Object.GGUID)
            {
                return;
            }

            UpdateCustomContent(eventArgs.NewState);
        }

        private void UpdateCustomContent(FavorizationState favorizationState)
        {
            // The cached mark is updated at once on the calling thread. Only the notification to
            // listeners is posted to the main thread dispatcher.
            _customContentCurrentlyIsMarked = favorizationState.ToIsFavorite();

            _mainThreadDispatcher.Post(() => CustomContentChanged?.Invoke(this, EventArgs.Empty));
        }

        #endregion

        #region CommandHandler
        /// <summary>
        /// Detaches only the handler that initialization attached and clears its cached object, so
        /// calling Unload a second time detaches nothing more. The base class then unloads.
        /// </summary>
        public override void Unload()
        {
            if (_customContentCurrentCoreDataObject != null)
            {
                _favorizingHandler.DataObjectFavoriteChanged -= OnDataObjectFavoriteChanged;
                _customContentCurrentCoreDataObject = null;
            }
            if (_customContentCurrentCoreViewObject != null)
            {
                _favorizingHandler.ViewFavoriteChanged -= OnViewFavoriteChanged;
                _customContentCurrentCoreViewObject = null;
            }
            base.Unload();
        }
        #endregion
    }
}
