/*
 * Declares how a string backing value is produced from a linked object and the link's field
 * definition.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Linking.BackingValue
{
    internal interface IBackingValueGenerator
    {
        string Generate(ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition);
    }
}
