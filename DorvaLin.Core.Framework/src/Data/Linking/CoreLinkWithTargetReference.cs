/*
 * A link that loads its target from the backend on demand and caches it.
 * GetTargetCoreDataObjectAsync fetches the data object by target type name and GUID, wraps it with
 * the core data object factory and keeps the result. TargetEquals uses that cached object when
 * present and otherwise compares object type and GUID.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal class CoreLinkWithTargetReference : CoreLink
    {
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private IDataObject _targetDataObject;
        private ICoreDataObject _targetCoreDataObject;
        /// <summary>
        /// False before the first fetch and after any failed fetch, so the next call tries again.
        /// True after a fetch that succeeded or found nothing.
        /// </summary>
        private bool _targetValid;

        private static readonly ILogger Logger = LogManager.Get<CoreLinkWithTargetReference>();

        internal CoreLinkWithTargetReference(IBackend backend,
                                             ICoreDataObjectFactory coreDataObjectFactory,
                                             ObjectType targetObjectType,
                                             GUID targetGuid,
                                             ICoreLinkDefinition linkDefinition )
            : base( targetObjectType, targetGuid, linkDefinition )
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
        }

        public override async Task< ICoreDataObject > GetTargetCoreDataObjectAsync()
        {
            // Example: a not-found target sets _targetValid with a null object, so null is
            // returned and the backend is not asked again. Any other error leaves it false,
            // returns the previous cached value (null on the first call) and retries on the next
            // call.
            if ( !_targetValid )
            {
                var targetInformation = await FetchTargetAsync();
                _targetDataObject = targetInformation.targetDataObject;
                _targetValid      = targetInformation.targetValid;
                // The factory is only called for a non-null data object.
                if ( _targetValid && _targetDataObject != null )
                {
                    _targetCoreDataObject = _coreDataObjectFactory.Create( _targetDataObject, TargetObjectType );
                }
            }
            return _targetCoreDataObject;
        }

        private async Task< (IDataObject targetDataObject, bool targetValid) > FetchTargetAsync()
        {
            try
            {
                return ( targetDataObject : await _backend.GetDataObject( TargetObjectType.Name, TargetGuid ),
                         targetValid      : true );
            }
            catch ( NotFoundException )
            {
                // Not found is a settled answer, so it is cached as a valid, empty target.
                return ( null, targetValid : true );
            }
            catch ( Exception e )
            {
                // Other exceptions are logged and not rethrown; the caller just receives no
                // target.
                Logger.Error( $"Failed downloading link target {TargetObjectType.Name}.{TargetGuid}", e );
                return ( null, targetValid : false );
            }
        }

        public override bool TargetEquals( ICoreDataObject coreDataObject )
        {
            // We prefer IsEquivalentTo because the TargetGuid of a link might
            // differ from the coreDataObject's GGUID.
            // When the _targetCoreDataObject is available, IsEquivalentTo is a preferred
            // and proven way so far. Otherwise, we can only fall back to equal TargetObjectType and GGUIDs
            if ( _targetCoreDataObject != null )
            {
                return _targetCoreDataObject.IsEquivalentTo( coreDataObject );
            }
            // An object without a GGUID never matches, even when TargetGuid is null.
            return coreDataObject.GGUID != null &&
                   coreDataObject.ObjectType == TargetObjectType &&
                   coreDataObject.GGUID      == TargetGuid;
        }
    }
}
