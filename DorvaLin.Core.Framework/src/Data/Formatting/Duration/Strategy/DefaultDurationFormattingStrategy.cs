using System.Globalization;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Default duration format. Converts value which is a double to a string using the invariant culture.
    /// </summary>
    [UsedImplicitly]
    internal class DefaultDurationFormattingStrategy : IDurationFormattingStrategy
    {
        /// <summary>Get the formatted duration value.</summary>
        /// <param name="valueToFormat">Value to be formatted.</param>
        /// <param name="fieldDefinition"></param>
        /// <returns>The formatted value.</returns>
        public string GetFormattedDurationValue(double? valueToFormat, IFieldDefinition fieldDefinition) => valueToFormat?.ToString(CultureInfo.InvariantCulture);
    }
}
