/*
 * Looks up the backing value generator for a target object type and a link field definition.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Linking.BackingValue
{
    internal interface IBackingValueGeneratorRepository
    {
        IBackingValueGenerator GetBackingValueGenerator(ObjectType targetObjectType, IFieldDefinition linkFieldDefinition);
    }
}
