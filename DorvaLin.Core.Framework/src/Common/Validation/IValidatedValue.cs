/*
 * Value that validates and stores input, reports the result as accepted, modified or rejected,
 * converts back to input form and raises ValueChanged.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Validation
{
    public interface IValidatedValue<TInputValue>
    {
        ValueValidationResult ValidateAndSet(TInputValue inputValue);

        TInputValue ToInputValue();

        event EventHandler ValueChanged;
    }
}
