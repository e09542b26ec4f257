/*
 * Validated value whose input and stored types are the same, so the input form of the value is the
 * value itself.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Validation
{
    public abstract class SameTypeValidatedValue<TValue> : ValidatedValue<TValue, TValue>
        where TValue : IEquatable<TValue>
    {
        protected SameTypeValidatedValue(TValue initialValue) : base(initialValue)
        {

        }

        public override TValue ToInputValue() => Value;
    }
}
