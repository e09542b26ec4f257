/*
 * Severity of a validation issue; Warning comes first, so it is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Validation.Data
{
    public enum ValidationIssueLevel
    {
        Warning,
        Error
    }
}
