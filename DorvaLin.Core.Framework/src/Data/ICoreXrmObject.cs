/*
 * Identity shared by data and view objects: GUID, object type name, object type and its
 * definition.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data
{
    public interface ICoreXrmObject
    {
        GUID GGUID { get; }

        ObjectTypeName ObjectTypeName { get; }

        ObjectType ObjectType { get; }

        IObjectTypeDefinition ObjectTypeDefinition { get; }
    }
}
