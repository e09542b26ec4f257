using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Saver;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    /// <summary>
    /// Loads records as core data objects, saves editing records through the saver and deletes
    /// records. Every open, save, reload and delete is told to the object type tracker, whose
    /// tokens the lists and forms of that object type watch.
    /// </summary>
    internal class DataObjectRepository : IDataObjectRepository
    {
        private readonly ICoreDataObjectLoader _coreDataObjectLoader;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ICoreDataObjectSaver _coreDataObjectSaver;
        private readonly IBackend _backend;

        public DataObjectRepository(ICoreDataObjectLoader coreDataObjectLoader, ICoreDataObjectFactory coreDataObjectFactory,
                                    ICoreDataObjectSaver coreDataObjectSaver, IBackend backend, IObjectTypeTracker objectTypeTracker)
        {
            _coreDataObjectLoader = coreDataObjectLoader;
            _coreDataObjectFactory = coreDataObjectFactory;
            _coreDataObjectSaver = coreDataObjectSaver;
            _backend = backend;
            ObjectTypeTracker = objectTypeTracker;
        }

        public IObjectTypeTracker ObjectTypeTracker { get; }

        public async Task<ICoreDataObject> GetAsync(ObjectType objectType, GUID gguid, DataLoadingOptions options = null, CancellationToken? cancellationToken = default)
        {
            var dataObject = await _coreDataObjectLoader.LoadCachedAsync(objectType.Name, gguid, options, cancellationToken).ConfigureAwait(false);
            if (dataObject == null)
            {
                return null;
            }

            ObjectTypeTracker.DataObjectOpened(objectType.Name);
            return _coreDataObjectFactory.Create(dataObject, objectType);
        }

        public async Task<ICoreDataObject> UpdateAsync(ICoreDataObject coreDataObject, bool interactive = true, CancellationTokenSource cancellationTokenSource = null)
        {
            var savedDataObject = await _coreDataObjectSaver.SaveAsync(coreDataObject, interactive, cancellationTokenSource).ConfigureAwait(false);

            ObjectTypeTracker.DataObjectUpdated(coreDataObject.ObjectTypeName);
            return _coreDataObjectFactory.Create(savedDataObject, coreDataObject.ObjectType);
        }

        /// <summary>
        /// Reloads the record in place: the stored values are written into the wrapped data object,
        /// whose field change events reach the record's fields and listeners. Unchanged on the
        /// server (same ETag) leaves it as it is. Favorite state and journal id are not loaded here
        /// and stay.
        /// </summary>
        public async Task ReloadAsync(ICoreDataObject coreDataObject, CancellationToken? cancellationToken = default)
        {
            var wrappedDataObject = coreDataObject.WrappedDataObject;
            IDataObject storedDataObject;
            try
            {
                storedDataObject = await _coreDataObjectLoader.LoadAsync(wrappedDataObject.ObjectTypeName, wrappedDataObject.GGUID,
                                                                         wrappedDataObject.ETag, cancellationToken).ConfigureAwait(false);
            }
            catch (NotModifiedException)
            {
                return;
            }

            if (storedDataObject == null)
            {
                return;
            }

            foreach (var fieldName in wrappedDataObject.Fields.Keys.Where(fieldName => !storedDataObject.ContainsField(fieldName)).ToArray())
            {
                wrappedDataObject.RemoveField(fieldName);
            }

            foreach (var field in storedDataObject.Fields.ToArray())
            {
                wrappedDataObject.SetField(field.Key, field.Value);
            }

            wrappedDataObject.ETag = storedDataObject.ETag;
            wrappedDataObject.Writable = storedDataObject.Writable;
            wrappedDataObject.ForeignEditPermission = storedDataObject.ForeignEditPermission;
            wrappedDataObject.SyncPermission = storedDataObject.SyncPermission;
            wrappedDataObject.Permissions.Replace(storedDataObject.Permissions);

            coreDataObject.OnRefreshed();
        }

        /// <summary>
        /// Reloads a record that changed on the server by another record's save (a link target):
        /// the backend reloads it (and refreshes its offline copy), and the lists and forms of its
        /// type are told.
        /// </summary>
        public async Task ReloadAsync(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = default)
        {
            try
            {
                await _backend.ReloadDataObject(objectTypeName, gguid, cancellationToken: cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                ObjectTypeTracker.DataObjectUpdated(objectTypeName);
            }
        }

        public async Task DeleteAsync(ICoreDataObject coreDataObject)
        {
            await _backend.DeleteDataObject(coreDataObject.WrappedDataObject).ConfigureAwait(false);

            ObjectTypeTracker.DataObjectUpdated(coreDataObject.ObjectTypeName);
            await coreDataObject.OnAfterDeleteAsync().ConfigureAwait(false);
        }
    }
}
