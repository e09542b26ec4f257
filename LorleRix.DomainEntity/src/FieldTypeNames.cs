/*
 * Uppercase field type names as string constants. Six base types (CURRENCY, DECIMAL, DOUBLE, INT,
 * LONG, STRING) have a twin ending in SUGGEST; STRINGLISTSUGGEST, STRINGTREESUGGEST and
 * TYPESTATUSSUGGEST have no plain counterpart here.
 */
namespace LorleRix.DomainEntity
{
    public static class FieldTypeNames
    {
        /// <summary>
        /// Inside this class the names Array, Boolean, DateTime, Decimal, Double and String refer
        /// to these constants, so code added here must qualify the System types it means, for
        /// example System.DateTime.
        /// </summary>
        public const string Array = "ARRAY";

        public const string Boolean = "BOOLEAN";

        public const string Bytes = "BYTES";

        public const string Currency = "CURRENCY";

        public const string CurrencySuggest = "CURRENCYSUGGEST";

        public const string DateTime = "DATETIME";

        public const string Decimal = "DECIMAL";

        public const string DecimalSuggest = "DECIMALSUGGEST";

        public const string Double = "DOUBLE";

        public const string DoubleSuggest = "DOUBLESUGGEST";

        public const string Gguid = "GGUID";

        public const string Int = "INT";

        public const string IntSuggest = "INTSUGGEST";

        public const string Long = "LONG";

        public const string LongSuggest = "LONGSUGGEST";

        public const string SelectionValueList = "SELECTIONVALUELIST";

        public const string String = "STRING";

        public const string StringListSuggest = "STRINGLISTSUGGEST";

        public const string StringSuggest = "STRINGSUGGEST";

        public const string StringTreeSuggest = "STRINGTREESUGGEST";

        public const string Text = "TEXT";

        public const string TypeStatusSuggest = "TYPESTATUSSUGGEST";

        public const string UserId = "USERID";
    }
}
