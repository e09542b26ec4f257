namespace DorvaLin.Core.Framework.Data.Validation.RangeValidators
{
    /// <summary>
    /// Result of checking a number against a range.
    /// </summary>
    public enum NumericRangeValidationResult
    {
        Valid,
        LessThanMinimum,
        GreaterThanMaximum
    }
}
