/*
 * Builds, for one data object, a fixed set of ten handlers covering permissions, dependent
 * objects, links, hierarchy, type status, complex values, editing, duplication, tags and
 * recurrence. The constructor receives the shared services once, and each Create call passes the
 * given data object to every handler. Create builds the link handler and the permission handler
 * first because other handlers depend on them. The hierarchy and editing handlers take that same
 * link handler, and the recurrence handler takes that same permission handler, so all of them
 * share one instance with the collection. Editing, duplication, recurrence and tag handlers fall
 * back to a null variant when the object has no editing state, is partial, is not an appointment,
 * or cannot be tagged. The resulting collection exposes each handler as a property and enumerates
 * them in a fixed order.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Handler.ComplexValue;
using DorvaLin.Core.Framework.Data.Handler.DependentObject;
using DorvaLin.Core.Framework.Data.Handler.Duplication;
using DorvaLin.Core.Framework.Data.Handler.Editing;
using DorvaLin.Core.Framework.Data.Handler.Hierarchy;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Handler.Permission;
using DorvaLin.Core.Framework.Data.Handler.Permission.Direct;
using DorvaLin.Core.Framework.Data.Handler.Permission.External;
using DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess;
using DorvaLin.Core.Framework.Data.Handler.Recurrences;
using DorvaLin.Core.Framework.Data.Handler.Tagging;
using DorvaLin.Core.Framework.Data.Handler.TypeStatus;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Data.Text;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.DependentObjects;
using LorleRix.Backend.Services.Linking;
using LorleRix.Backend.Services.Users;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler
{
    // Gathers too general arguments and supplies them to all CoreDataHandlers
    internal class CoreDataHandlerCollectionFactory : ICoreDataHandlerCollectionFactory
    {
        /// <summary>
        /// Shared services captured once by the constructor; every Create call reuses them, so one
        /// factory instance can build handler sets for many data objects within the same session.
        /// </summary>
        readonly ISession _session;
        readonly IBackend _backend;
        readonly ICoreDataObjectFactory _coreDataObjectFactory;
        readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        readonly IServerFeatureSet _serverFeatureSet;
        readonly ICoreLinkDefinitionRepository _coreLinkDefinitionRepository;
        readonly IBackendLinkHandler _backendLinkHandler;
        readonly IBackingValueGeneratorRepository _backingValueGeneratorRepository;
        readonly ICoreHierarchyDefinitionRepository _coreHierarchyDefinitionRepository;
        readonly ICorePermissionLevelRepository _corePermissionLevelRepository;
        readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;
        readonly ICorePermissionRoleRepository _corePermissionRoleRepository;
        readonly ITextValueAccessorFactory _textValueAccessorFactory;
        readonly IBackendDependentObjectHandler _backendDependentObjectHandler;
        readonly ISessionAwareCacheManager _sessionAwareCacheManager;
        readonly ICoreTagRepository _coreTagRepository;
        readonly ICoreDependentObjectSorterRepository _coreDependentObjectSorterRepository;
        readonly IBackendUserFieldHandler _backendUserFieldHandler;
        readonly ISummaryValuesFactory _summaryValuesFactory;



        /// <summary>
        /// Only stores each argument; nothing is validated or created here, and no handler exists
        /// until Create is called.
        /// </summary>
        public CoreDataHandlerCollectionFactory(ISession session,
                                                IBackend backend,
                                                ICoreDataObjectFactory coreDataObjectFactory,
                                                IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                                IServerFeatureSet serverFeatureSet,
                                                ICoreLinkDefinitionRepository coreLinkDefinitionRepository,
                                                IBackendLinkHandler backendLinkHandler,
                                                IBackingValueGeneratorRepository backingValueGeneratorRepository,
                                                ICoreHierarchyDefinitionRepository coreHierarchyDefinitionRepository,
                                                ICorePermissionLevelRepository corePermissionLevelRepository,
                                                ICorePermissionOwnerRepository corePermissionOwnerRepository,
                                                ICorePermissionRoleRepository corePermissionRoleRepository,
                                                ITextValueAccessorFactory textValueAccessorFactory,
                                                IBackendDependentObjectHandler backendDependentObjectHandler,
                                                ISessionAwareCacheManager sessionAwareCacheManager,
                                                ICoreTagRepository coreTagRepository,
                                                ICoreDependentObjectSorterRepository coreDependentObjectSorterRepository,
                                                IBackendUserFieldHandler backendUserFieldHandler,
                                                ISummaryValuesFactory summaryValuesFactory)
        {
            _session = session;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _coreLinkDefinitionRepository = coreLinkDefinitionRepository;
            _backendLinkHandler = backendLinkHandler;
            _backingValueGeneratorRepository = backingValueGeneratorRepository;
            _coreHierarchyDefinitionRepository = coreHierarchyDefinitionRepository;
            _corePermissionLevelRepository = corePermissionLevelRepository;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
            _corePermissionRoleRepository = corePermissionRoleRepository;
            _textValueAccessorFactory = textValueAccessorFactory;
            _backendDependentObjectHandler = backendDependentObjectHandler;
            _sessionAwareCacheManager = sessionAwareCacheManager;
            _coreTagRepository = coreTagRepository;
            _coreDependentObjectSorterRepository = coreDependentObjectSorterRepository;
            _backendUserFieldHandler = backendUserFieldHandler;
            _summaryValuesFactory = summaryValuesFactory;
        }



        /// <summary>
        /// Builds a new handler set per call, so two calls for the same object yield two
        /// independent collections with their own link and permission handler instances.
        /// </summary>
        public ICoreDataHandlerCollection Create(ICoreDataObject coreDataObject)
        {
            // Created before the collection because CreateLinkHierarchyHandler and
            // CreateEditingHandler need it; passing this variable keeps them on the same instance
            // that the collection exposes as LinkHandler.
            var linkHandler = CreateLinkHandler(coreDataObject);
            // Kept as the concrete CorePermissionHandler rather than the interface because
            // CreateRecurrenceHandler requires that type, and the recurrence handler must share
            // the instance exposed as PermissionHandler.
            var permissionHandler = CreatePermissionHandler(coreDataObject);

            // The remaining handlers are created inline while the arguments are evaluated left to
            // right: dependent objects, hierarchy, type status, complex value, editing,
            // duplication, tag, then recurrence.
            return new CoreDataHandlerCollection(permissionHandler: permissionHandler,
                                                 dependentObjectHandler: CreateDependentObjectHandler(coreDataObject),
                                                 linkHandler: linkHandler,
                                                 hierarchyHandler: CreateLinkHierarchyHandler(coreDataObject, linkHandler),
                                                 typeStatusHandler: CreateTypeStatusHandler(coreDataObject),
                                                 complexValueHandler: CreateComplexValueHandler(coreDataObject),
                                                 editingHandler: CreateEditingHandler(coreDataObject, linkHandler),
                                                 duplicationHandler: CreateDuplicationHandler(coreDataObject),
                                                 tagHandler: CreateTagHandler(coreDataObject),
                                                 recurrenceHandler: CreateRecurrenceHandler(coreDataObject, permissionHandler));
        }



        /// <summary>
        /// Read-only holder for the ten handlers of one data object. Its properties are assigned
        /// only in the constructor, so the set cannot change after Create returns it.
        /// </summary>
        class CoreDataHandlerCollection : ICoreDataHandlerCollection
        {
            public ICorePermissionHandler PermissionHandler { get; }
            public ICoreDependentObjectHandler DependentObjectHandler { get; }
            public ICoreInternalLinkHandler LinkHandler { get; }
            public ICoreHierarchyHandler HierarchyHandler { get; }
            public ICoreTypeStatusHandler TypeStatusHandler { get; }
            public ICoreComplexValueHandler ComplexValueHandler { get; }
            public ICoreEditingHandler EditingHandler { get; }
            public ICoreDuplicationHandler DuplicationHandler { get; }
            public ICoreTagHandler TagHandler { get; }
            public ICoreRecurrenceHandler RecurrenceHandler { get; }



            public CoreDataHandlerCollection(
                ICorePermissionHandler permissionHandler, 
                ICoreDependentObjectHandler dependentObjectHandler, 
                ICoreInternalLinkHandler linkHandler, 
                ICoreHierarchyHandler hierarchyHandler, 
                ICoreTypeStatusHandler typeStatusHandler, 
                ICoreComplexValueHandler complexValueHandler, 
                ICoreEditingHandler editingHandler,
                ICoreDuplicationHandler duplicationHandler,
                ICoreTagHandler tagHandler,
                ICoreRecurrenceHandler recurrenceHandler)
            {
                PermissionHandler = permissionHandler;
                DependentObjectHandler = dependentObjectHandler;
                LinkHandler = linkHandler;
                HierarchyHandler = hierarchyHandler;
                TypeStatusHandler = typeStatusHandler;
                ComplexValueHandler = complexValueHandler;
				EditingHandler = editingHandler;
                DuplicationHandler = duplicationHandler;
                TagHandler = tagHandler;
                RecurrenceHandler = recurrenceHandler;
            }



            /// <summary>
            /// Yields the handlers in a fixed order, starting with the permission handler and
            /// ending with the recurrence handler. Null variants chosen by the factory are yielded
            /// like real handlers, so a caller that iterates, for example to invoke an
            /// ICoreDataHandler hook on each, always visits ten entries.
            /// </summary>
            public IEnumerator<ICoreDataHandler> GetEnumerator()
            {
                yield return PermissionHandler;
                yield return DependentObjectHandler;
                yield return LinkHandler;
                yield return HierarchyHandler;
                yield return TypeStatusHandler;
                yield return ComplexValueHandler;
                yield return EditingHandler;
                yield return DuplicationHandler;
                yield return TagHandler;
                yield return RecurrenceHandler;
            }



            /// <summary>
            /// The non-generic enumerator delegates to the typed one, so both enumerate the same
            /// order.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator()
                => GetEnumerator();
        }



        /// <summary>
        /// Combines three permission sources into one CorePermissionHandler. The external handler
        /// is built first because its Kind decides the isExchangeSyncObject flag, and both the
        /// direct and foreign-access handlers need that flag at construction. Changing this order
        /// would leave them without it.
        /// </summary>
        CorePermissionHandler CreatePermissionHandler(ICoreDataObject coreDataObject)
        {
            // A static Create is used instead of a constructor, and it receives the session, the
            // owner repository, the server feature set and the object from which its Kind is
            // determined.
            var externalPermissionHandler = CoreExternalPermissionHandler.Create(_session,
                                                                                 _corePermissionOwnerRepository,
                                                                                 _serverFeatureSet,
                                                                                 coreDataObject);

            // check whether exchange sync
            var isExchangeSyncObject = externalPermissionHandler.Kind == CoreExternalPermissionKind.ExchangeSync;

            // direct permission handler
            var corePermissionHandler = new CoreDirectPermissionHandler(_corePermissionLevelRepository,
                                                                        _corePermissionOwnerRepository,
                                                                        _corePermissionRoleRepository,
                                                                        _session,
                                                                        coreDataObject,
                                                                        isExchangeSyncObject);

            // foreign access permission handler
            var foreignAccessPermissionHandler = new CoreForeignAccessPermissionHandler(_corePermissionLevelRepository,
                                                                                        coreDataObject,
                                                                                        isExchangeSyncObject);

            // The composite receives the direct, foreign-access and external handlers together
            // with the object they all refer to.
            return new CorePermissionHandler(corePermissionHandler, 
                                             foreignAccessPermissionHandler, 
                                             externalPermissionHandler, 
                                             coreDataObject);
        }



        /// <summary>
        /// Created for every object without conditions. It receives the backend, the data object
        /// factory, the type definitions, the backend dependent-object service and the sorter
        /// repository.
        /// </summary>
        CoreDependentObjectHandler CreateDependentObjectHandler(ICoreDataObject coreDataObject)
        {
            return new CoreDependentObjectHandler(_backend,
                                                  _coreDataObjectFactory,
                                                  _objectTypeDefinitionRepository,
                                                  _backendDependentObjectHandler,
                                                  _coreDependentObjectSorterRepository,
                                                  coreDataObject);
        }



        /// <summary>
        /// Created for every object without conditions. Create builds it first and hands this
        /// single instance to the hierarchy and editing handlers.
        /// </summary>
        CoreLinkHandler CreateLinkHandler(ICoreDataObject coreDataObject)
        {
            return new CoreLinkHandler(_coreLinkDefinitionRepository,
                                       _backend,
                                       _backendLinkHandler,
                                       _backingValueGeneratorRepository,
                                       _coreDataObjectFactory,
                                       _objectTypeDefinitionRepository,
                                       _summaryValuesFactory,
                                       _serverFeatureSet,
                                       coreDataObject);
        }



        /// <summary>
        /// Receives both the backend link handler and the per-object link handler built in Create,
        /// rather than constructing its own link handler.
        /// </summary>
        CoreHierarchyHandler CreateLinkHierarchyHandler(ICoreDataObject coreDataObject, ICoreInternalLinkHandler linkHandler)
        {
            return new CoreHierarchyHandler(_backend,
                                            _objectTypeDefinitionRepository,
                                            _serverFeatureSet,
                                            _backendLinkHandler,
                                            linkHandler,
                                            _coreHierarchyDefinitionRepository,
                                            coreDataObject);
        }



        /// <summary>
        /// Needs only the object and the session-aware cache manager, and is created for every
        /// object.
        /// </summary>
        CoreTypeStatusHandler CreateTypeStatusHandler(ICoreDataObject coreDataObject)
        {
            return new CoreTypeStatusHandler(coreDataObject, _sessionAwareCacheManager);
        }



        /// <summary>
        /// Created for every object without conditions. Besides the text value accessor factory, it
        /// gets the permission owner and role repositories and the backend user-field handler.
        /// </summary>
        ICoreComplexValueHandler CreateComplexValueHandler(ICoreDataObject coreDataObject)
        {
            return new CoreComplexValueHandler(coreDataObject,
                                               _textValueAccessorFactory,
                                               _corePermissionOwnerRepository,
                                               _corePermissionRoleRepository,
                                               _backendUserFieldHandler);
        }



        /// <summary>
        /// A real editing handler is built only when IsEditingObject is true, and it receives the
        /// link handler shared through Create. Any other object gets CoreEditingHandler.Null, so
        /// the EditingHandler slot is never left unset by this method.
        /// </summary>
        ICoreEditingHandler CreateEditingHandler(ICoreDataObject coreDataObject, ICoreInternalLinkHandler linkHandler)
        {
            // no editing handler for coredataobject without editing state
            if (!coreDataObject.IsEditingObject)
            {
                return CoreEditingHandler.Null;
            }

            // return the editing handler
            var editingHandler = new CoreEditingHandler(_serverFeatureSet, _backend, linkHandler, _coreDataObjectFactory, coreDataObject);
            
            return editingHandler;
        }



        /// <summary>
        /// Only objects with IsPartial false get a real duplication handler. A partially loaded
        /// object receives CoreDuplicationHandler.Null instead.
        /// </summary>
        ICoreDuplicationHandler CreateDuplicationHandler(ICoreDataObject coreDataObject)
        {
            if (!coreDataObject.IsPartial)
            {
                var duplicationHandler = new CoreDuplicationHandler(_serverFeatureSet, _session, _backend, _coreDataObjectFactory, coreDataObject);
                return duplicationHandler;
            }

            return CoreDuplicationHandler.Null;
        }



		/// <summary>
		/// Chosen only by the object type name. An object whose ObjectTypeName equals
		/// ObjectTypeNames.Appointment gets a real handler that uses the permission handler built
		/// in Create. Every other type gets CoreRecurrenceHandler.Null.
		/// </summary>
		ICoreRecurrenceHandler CreateRecurrenceHandler(ICoreDataObject coreDataObject, CorePermissionHandler permissionHandler)
			=> coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment 
                ? new CoreRecurrenceHandler(coreDataObject, _backend, _serverFeatureSet, permissionHandler)
				: CoreRecurrenceHandler.Null;



		/// <summary>
		/// Checks run in priority order. A missing type definition, or one that is not taggable,
		/// yields the null handler. Otherwise SmartTags is preferred, then DataObjectAttachedTags.
		/// For example, a taggable type on a server offering both features gets
		/// CoreSmartTagHandler.
		/// </summary>
		ICoreTagHandler CreateTagHandler(ICoreDataObject coreDataObject)
		{
			// The null-conditional makes a null object, like a null type definition, fall into the
			// null-handler branch below.
			var objectTypeDefinition = coreDataObject?.ObjectTypeDefinition;
			if (objectTypeDefinition == null || !objectTypeDefinition.IsTaggable)
			{
				return NullCoreTagHandler.Instance;
			}

			// Smart tags are checked before attached tags, so they win when both features are
			// available. Only the smart handler also receives the backend.
			if (_serverFeatureSet.SmartTags.IsAvailable)
			{
				return new CoreSmartTagHandler(_coreTagRepository, _backend, coreDataObject);
			}
				
            if (_serverFeatureSet.DataObjectAttachedTags.IsAvailable)
            {
                return new CoreAttachedTagHandler(_coreTagRepository, coreDataObject);
			}
				
            // Reached when the type is taggable but neither tag feature is available on the
            // server.
            return NullCoreTagHandler.Instance;
		}
    }
}
