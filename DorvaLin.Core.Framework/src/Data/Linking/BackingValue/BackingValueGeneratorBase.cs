using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking.BackingValue
{
    /// <summary>
    /// Base class which offers some convenient methods for derived generators
    /// </summary>
    public abstract class BackingValueGeneratorBase : IBackingValueGenerator
    {
        /// <summary>
        /// Derived generators join field values with these separators, for example "Smith, Berlin"
        /// with the comma.
        /// </summary>
        protected const string SeparatorSpace = " ";
        protected const string SeparatorComma = ", ";

        /// <summary>
        /// Generates a backing value for a link. Might return a null or empty string in case
        /// the generator has not enough data to describe the linked data object.
        /// </summary>
        /// <param name="linkedCoreDataObject">The linked CoreDataObject</param>
        /// <param name="linkFieldDefinition">Theoretically available to support field specific backing value generation.
        /// Leave it out since we do not have use cases for it yet and we want to evade unneeded complexity.</param>
        /// <returns>The created backing value</returns>
        public abstract string Generate( ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition );

        /// <summary>
        /// Builds a string out of the given fields. Empty field values will be discarded.
        /// </summary>
        /// <param name="linkedCoreDataObject">The linked CoreDataObject</param>
        /// <param name="separator">The string used to separate the fields in the resulting string</param>
        /// <param name="fieldNames">The names of the fields to take into consideration</param>
        /// <returns>A string containing the non empty fields' values</returns>
        protected string CombineFields( ICoreDataObject linkedCoreDataObject, string separator,
                                        params FieldName[] fieldNames )
        {
            // Forwards the params array to the enumerable overload so that both overloads filter
            // in the same way.
            return CombineFields( linkedCoreDataObject, separator, fieldNames.AsEnumerable() );
        }

        /// <summary>
        /// Builds a string out of the given fields. Empty field values will be discarded.
        /// </summary>
        /// <param name="linkedCoreDataObject">The linked CoreDataObject</param>
        /// <param name="separator">The string used to separate the fields in the resulting string</param>
        /// <param name="fieldNames">The names of the fields (in desired order) to take into consideration</param>
        /// <returns>A string containing the non empty fields' values</returns>
        protected string CombineFields( ICoreDataObject linkedCoreDataObject, string separator,
                                        IEnumerable< FieldName > fieldNames )
        {
            // to ignore empty fields we need to combine on strings: it is more efficient first to get
            // non-empty field-displayed-values before actually using the strings
            IEnumerable< string > fieldDisplayValues =
                    fieldNames.Select( fieldName => linkedCoreDataObject[fieldName].DisplayValue )
                              .Where( fieldValue => !string.IsNullOrWhiteSpace( fieldValue ) );

            // Fields whose display value is null, empty or whitespace are dropped before joining,
            // so no doubled or trailing separators appear. For example, the values "A", " " and
            // "B" give "A, B". If every field is blank, or none is given, the result is an empty
            // string.
            return string.Join( separator, fieldDisplayValues );
        }
    }
}
