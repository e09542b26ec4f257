/*
 * A link whose target is given as a loaded data object: the base link receives that object's GGUID
 * converted to GUID, and the object itself is kept for direct access.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal class CoreLinkWithDataObjectSource : CoreLink, ICoreLinkWithDataObjectSource
    {
        public IDataObject TargetDataObject { get; }
        
        internal CoreLinkWithDataObjectSource(
            ObjectType targetObjectType, 
            IDataObject targetDataObject, 
            ICoreLinkDefinition linkDefinition)
            : base(targetObjectType, (GUID)targetDataObject.GGUID, linkDefinition)
        {
            TargetDataObject = targetDataObject;
        }
    }
}
