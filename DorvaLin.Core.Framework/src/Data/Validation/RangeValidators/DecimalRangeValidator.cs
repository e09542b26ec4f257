namespace DorvaLin.Core.Framework.Data.Validation.RangeValidators
{
    using DorvaLin.Core.DSL.Model.Data;
    
    /// <summary>
    /// Überprüft ob Dezimalwerte (decimal) innerhalb des in der <cref name="IFieldDefinition"/>
    /// definierten Wertebereiches liegen.
    /// </summary>
    public class DecimalRangeValidator : NumericRangeValidatorBase<decimal>
    {
        /// <see cref="NumericRangeValidatorBase{TValue}.DefinitionValueConverter"/>
        protected override System.Func<double, decimal> DefinitionValueConverter => System.Convert.ToDecimal;

        /// <see cref="NumericRangeValidatorBase{TValue}.DefaultMinValue"/>
        protected override decimal DefaultMinValue => decimal.MinValue;

        /// <see cref="NumericRangeValidatorBase{TValue}.DefaultMaxValue"/>
        protected override decimal DefaultMaxValue => decimal.MaxValue;

        /// <param name="fieldDefinition">Quellfeld des Wertebereiches</param>
        public DecimalRangeValidator(IFieldDefinition fieldDefinition) : base(fieldDefinition)
        {
        }
    }

    /// <summary>
    /// Überprüft ob ganze Zahlen (int) innerhalb des in der <cref name="IFieldDefinition"/>
    /// definierten Wertebereiches liegen.
    /// </summary>
    public class IntegerRangeValidator : NumericRangeValidatorBase<int>
    {
        /// <see cref="NumericRangeValidatorBase{TValue}.DefinitionValueConverter"/>
        protected override System.Func<double, int> DefinitionValueConverter => System.Convert.ToInt32;

        /// <see cref="NumericRangeValidatorBase{TValue}.DefaultMinValue"/>
        protected override int DefaultMinValue => int.MinValue;

        /// <see cref="NumericRangeValidatorBase{TValue}.DefaultMaxValue"/>
        protected override int DefaultMaxValue => int.MaxValue;

        /// <param name="fieldDefinition">Quellfeld des Wertebereiches</param>
        public IntegerRangeValidator(IFieldDefinition fieldDefinition) : base(fieldDefinition)
        {
        }
    }

    /// <summary>
    /// Überprüft ob ganzen Zahlen (long) innerhalb des in der <cref name="IFieldDefinition"/>
    /// definierten Wertebereiches liegen.
    /// </summary>
    public class LongRangeValidator : NumericRangeValidatorBase<long>
    {
        /// <see cref="NumericRangeValidatorBase{TValue}.DefinitionValueConverter"/>
        protected override System.Func<double, long> DefinitionValueConverter => System.Convert.ToInt64;

        /// <see cref="NumericRangeValidatorBase{TValue}.DefaultMinValue"/>
        protected override long DefaultMinValue => long.MinValue;

        /// <see cref="NumericRangeValidatorBase{TValue}.DefaultMaxValue"/>
        protected override long DefaultMaxValue => long.MaxValue;

        /// <param name="fieldDefinition">Quellfeld des Wertebereiches</param>
        public LongRangeValidator(IFieldDefinition fieldDefinition) : base(fieldDefinition)
        {
        }
    }
}
