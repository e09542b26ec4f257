/*
 * Builds the primary and secondary saving handlers through the app construct factory and exposes
 * each group as a fixed array. Each group is built once, on the first read of its property, from
 * an iterator whose yield order becomes the array order. The two groups are built independently,
 * so reading only the primary handlers never constructs the secondary ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler
{
    public class DataObjectSavingHandlerRepository : IDataObjectSavingHandlerRepository
    {
        private readonly IAppConstructFactory _appConstructFactory;
        /// <summary>
        /// Lazy&lt;T&gt; with a factory defaults to thread-safe execution, so concurrent first
        /// reads still build each array only once.
        /// </summary>
        private readonly Lazy<IDataObjectPrimarySavingHandler[]> _lazyPrimaryHandlers;
        private readonly Lazy<IDataObjectSecondarySavingHandler[]> _lazySecondaryHandlers;

        public DataObjectSavingHandlerRepository(IAppConstructFactory appConstructFactory)
        {
            _appConstructFactory = appConstructFactory;
            // ToArray runs the iterator to completion, so every handler is created once and every
            // later read returns the same instances.
            _lazyPrimaryHandlers = new Lazy<IDataObjectPrimarySavingHandler[]>(() => CreatePrimaryHandlers().ToArray());
            _lazySecondaryHandlers = new Lazy<IDataObjectSecondarySavingHandler[]>(() => CreateSecondaryHandlers().ToArray());
        }

        /// <summary>
        /// The first read constructs all nine primary handlers at once.
        /// </summary>
        public IEnumerable<IDataObjectPrimarySavingHandler> PrimaryHandlers => _lazyPrimaryHandlers.Value;

        /// <summary>
        /// The resulting array keeps this yield order, so anything that walks PrimaryHandlers sees
        /// the handlers in this sequence, and moving a line changes their position.
        /// </summary>
        private IEnumerable<IDataObjectPrimarySavingHandler> CreatePrimaryHandlers()
        {
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, CreateRecurrentDataObjectHandler>();
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, UpdateRecurrentDataObjectHandler>();
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, CommitDuplicateDataObjectHandler>();
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, CreateSyncDataObjectHandler>();
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, CreateArchiveDocumentHandler>();
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, CreateDataObjectHandler>();
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, UpdateSyncDataObjectHandler>();
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, UpdateDependentDataObjectHandler>();
            yield return _appConstructFactory.Create<IDataObjectPrimarySavingHandler, UpdateDataObjectHandler>();
        }

        public IEnumerable<IDataObjectSecondarySavingHandler> SecondaryHandlers => _lazySecondaryHandlers.Value;

        /// <summary>
        /// Yields seven secondary handlers the same way, and their order here is the order of the
        /// exposed array.
        /// </summary>
        private IEnumerable<IDataObjectSecondarySavingHandler> CreateSecondaryHandlers()
        {
            yield return _appConstructFactory.Create<IDataObjectSecondarySavingHandler, SaveDependentObjectsHandler>();
            yield return _appConstructFactory.Create<IDataObjectSecondarySavingHandler, SaveFormattedTextFieldsHandler>();
            yield return _appConstructFactory.Create<IDataObjectSecondarySavingHandler, SaveAddressImageHandler>();
            yield return _appConstructFactory.Create<IDataObjectSecondarySavingHandler, SaveArchiveDocumentHandler>();
            yield return _appConstructFactory.Create<IDataObjectSecondarySavingHandler, SaveLinksHandler>();
            yield return _appConstructFactory.Create<IDataObjectSecondarySavingHandler, SaveAddressListChangesToDistributionListHandler>();
            yield return _appConstructFactory.Create<IDataObjectSecondarySavingHandler, SaveSmartUserTagsHandler>();
        }
    }
}
