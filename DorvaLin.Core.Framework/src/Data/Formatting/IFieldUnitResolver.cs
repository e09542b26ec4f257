/*
 * Resolves a field's unit text, either from its definition alone or together with a data object
 * and flags for currency and foreign fields.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.Framework.Data.Formatting
{
    internal interface IFieldUnitResolver
    {
        string Resolve(IFieldDefinition fieldDefinition);

        string Resolve(IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject, FieldUnitResolveOptions options);
    }
}
