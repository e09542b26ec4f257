/*
 * Joins the display values of the fields listed in the link field definition's FieldsToSave, in
 * that order, with a comma. Blank values are dropped, and a null definition or list gives an empty
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking.BackingValue
{
    internal class FieldsToSaveBackingValueGenerator : BackingValueGeneratorBase
    {
        public override string Generate( ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition )
        {
            IEnumerable< FieldName > fieldNames =
                    linkFieldDefinition?.FieldsToSave
                                       ?.Select( field => (FieldName) field ) ?? Enumerable.Empty< FieldName >();

            return CombineFields( linkedCoreDataObject, SeparatorComma, fieldNames );
        }
    }
}
