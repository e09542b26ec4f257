namespace DorvaLin.Core.Framework.Data.Validation.RangeValidators
{
    using System;
    using DorvaLin.Core.DSL.Model.Data;
    
    /// <summary>
    /// Basis für die Wertebereichsprüfung aller numerischen Datentypen.
    /// </summary>
    public abstract class NumericRangeValidatorBase<TValue> where TValue:struct, IComparable<TValue>
    {
        /// <summary>
        /// Null means the field definition sets no lower limit, so any value passes this side of
        /// the check.
        /// </summary>
        private TValue? _minValue;
        private TValue? _maxValue;

        /// <summary>
        /// Liefert den Wert, der den Umrechnungsvorgang von <cref name="double"/> in <typeparamref name="TValue"/>
        /// beim Lesen des Wertebereiches aus einer <cref name="IFieldDefinition"/> übernimmt. Für dieses Lesen
        /// kann es zu einem <cref name="OverflowException"/> kommen, wenn der umzurechnende Wert den Wertebereich
        /// von <typeparamref name="TValue"/> verletzt.
        /// </summary>
        protected abstract Func<double, TValue> DefinitionValueConverter { get; }

        /// <summary>
        /// Liefert den Minimalwert, der verwendet wird, wenn der Wert der Feld-Definition (ungültiger Weise) außerhalb
        /// des Wertebereiches von <typeparamref name="TValue"/> liegt.
        /// </summary>
        protected abstract TValue DefaultMinValue { get; }

        /// <summary>
        /// Liefert den Maximalwert, der verwendet wird, wenn der Wert der Feld-Definition (ungültiger Weise) außerhalb
        /// des Wertebereiches von <typeparamref name="TValue"/> liegt.
        /// </summary>
        protected abstract TValue DefaultMaxValue { get; }

        /// <param name="fieldDefinition">Quellfeld des Wertebereiches</param>
        protected NumericRangeValidatorBase(IFieldDefinition fieldDefinition)
        {
            // A missing limit leaves the bound null; the constructor reads the definition once, so
            // later changes to it are not seen.
            if (fieldDefinition.MinValue.HasValue)
            {
                _minValue = ConvertMinValue(fieldDefinition.MinValue.Value);
            }

            if (fieldDefinition.MaxValue.HasValue)
            {
                _maxValue = ConvertMaxValue(fieldDefinition.MaxValue.Value);
            }
        }

        /// <summary>
        /// A definition minimum below the range of TValue, e.g. -1e20 for int, overflows and falls
        /// back to int.MinValue, so no int value can violate it.
        /// </summary>
        private TValue ConvertMinValue(double definitionMinValue)
        {
            try
            {
                return DefinitionValueConverter(definitionMinValue);
            }
            catch (OverflowException)
            {
                return DefaultMinValue;
            }
        }

        /// <summary>
        /// A maximum too large for TValue, e.g. 1e20 for long, becomes long.MaxValue instead of
        /// failing the constructor.
        /// </summary>
        private TValue ConvertMaxValue(double definitionMaxValue)
        {
            try
            {
                return DefinitionValueConverter(definitionMaxValue);
            }
            catch (OverflowException)
            {
                return DefaultMaxValue;
            }
        }

        /// <summary>
        /// Prüft, ob der Wert innerhalb des Wertebereiches liegt, und liefert ggf. die verletzte Grenze.
        /// </summary>
        public (NumericRangeValidationResult Result, TValue ViolatedLimit) Validate(TValue? value)
        {
            // A null value is always valid. The minimum is checked first, so if a definition has
            // min greater than max, a low value reports the minimum.
            if (value.HasValue && _minValue.HasValue && value.Value.CompareTo(_minValue.Value) < 0)
            {
                return (NumericRangeValidationResult.LessThanMinimum, _minValue.Value);
            }

            if (value.HasValue && _maxValue.HasValue && value.Value.CompareTo(_maxValue.Value) > 0)
            {
                return (NumericRangeValidationResult.GreaterThanMaximum, _maxValue.Value);
            }

            // On success ViolatedLimit is default(TValue), e.g. 0, and must not be read as a real
            // limit.
            return (NumericRangeValidationResult.Valid, default);
        }
    }
}
