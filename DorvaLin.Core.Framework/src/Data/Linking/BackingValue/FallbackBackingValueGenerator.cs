/*
 * Describes a linked object by its keyword, or else by its insert user and insert timestamp joined
 * with a comma, with blank values left out.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking.BackingValue
{
    internal class FallbackBackingValueGenerator : BackingValueGeneratorBase
    {
        public override string Generate( ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition )
        {
            // Take the keyword if present
            string keyword = linkedCoreDataObject[FieldNames.Keyword].GetValue< string >();
            // Only null or empty counts as missing: a whitespace-only keyword is still returned as
            // the backing value.
            if ( !string.IsNullOrEmpty( keyword ) )
            {
                return keyword;
            }
            
            // Take Insert user and insert timestamp
            return CombineFields( linkedCoreDataObject, SeparatorComma, FieldNames.InsertUser, FieldNames.InsertTimestamp );
        }
    }
}
