/*
 * Internal factory that wraps one field of a core data object for web apps. It makes two kinds of
 * field, core or backend, depending on which create method is called. It also builds metadata from
 * object type and field definitions; field metadata additionally takes the owning object type
 * name.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Data {
    internal interface IWebAppDataFactory {

        IWebAppField CreateCoreField(ICoreDataObject coreDataObject, FieldName fieldName);

        IWebAppField CreateBackendField(ICoreDataObject coreDataObject, FieldName fieldName);

        WebAppObjectTypeMetadata CreateObjectTypeMetaData(IObjectTypeDefinition objectTypeDefinition);

        WebAppFieldMetadata CreateFieldMetadata(IFieldDefinition fieldDefinition, ObjectTypeName objectTypeName);

    }
}
