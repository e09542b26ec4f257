/*
 * Runs a subclass's Synchronize step and routes any BackendException it throws to one of two
 * subclass hooks. Errors whose runtime type is in the access-right list are logged and then go to
 * OnAccessRightError. Other backend errors go to OnNotAccessRightBackendException. Exceptions that
 * are not BackendException are not caught and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;

namespace DorvaLin.Core.Storage.LegacySync.Synchronizers
{
    /// <summary>
    /// Shared flow of the legacy data object synchronizers: run the synchronization and hand
    /// backend errors to the subclass, split into access right errors and other errors.
    /// </summary>
    internal abstract class DataObjectSynchronizerBase : ISynchronizer
    {
        /// <summary>
        /// Static, so all subclasses share this one logger, which is named after the base type.
        /// </summary>
        protected static readonly ILogger Logger = LogManager.Get<DataObjectSynchronizerBase>();

        /// <summary>
        /// Matched by exact runtime type, as in the metadata synchronizers.
        /// </summary>
        private readonly IList<Type> _accessRightExceptions = new List<Type>
        {
            typeof(UnauthenticatedException),
            typeof(BadRequestException),
            typeof(NotFoundException),
            typeof(ForbiddenException),
            typeof(InternalServerErrorException)
        };

        protected IOnlineBackend OnlineBackend { get; }

        protected IDataObjectDatabaseHandler DatabaseHandler { get; }

        protected DataObjectSynchronizerBase(IOnlineBackend onlineBackend, IDataObjectDatabaseHandler databaseHandler)
        {
            OnlineBackend = onlineBackend;
            DatabaseHandler = databaseHandler;
        }

        protected abstract Task Synchronize();

        protected abstract Task OnAccessRightError();

        protected abstract Task OnNotAccessRightBackendException(BackendException exception);

        /// <summary>
        /// Cancellation is checked only once, before the step starts. The token is not passed to
        /// Synchronize, so a step that has started runs to its end unless it throws.
        /// </summary>
        public async Task Run(CancellationToken? cancellationToken)
        {
            cancellationToken?.ThrowIfCancellationRequested();

            try
            {
                await Synchronize();
            }
            catch (BackendException exception) when (_accessRightExceptions.Contains(exception.GetType()))
            {
                Logger.Error("error syncing: access right error", exception);
                await OnAccessRightError();
            }
            catch (BackendException exception)
            {
                // Not logged here; whether the error reaches the caller is decided by the
                // subclass.
                await OnNotAccessRightBackendException(exception);
            }
        }
    }
}
