/*
 * Outcome of validating input: accepted, modified or rejected; Accepted is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Validation
{
    public enum ValueValidationResult
    {
        Accepted,
        Modified,
        Rejected
    }
}
