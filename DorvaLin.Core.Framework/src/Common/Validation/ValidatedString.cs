/*
 * String form of a validated value whose input is the string itself.
 */
namespace DorvaLin.Core.Framework.Common.Validation
{
    public abstract class ValidatedString : SameTypeValidatedValue<string>
    {
        protected ValidatedString(string initialValue) : base(initialValue)
        {

        }
    }
}
