/*
 * Immutable record of one validation finding: its source, its level and its message, with null
 * strings stored as empty.
 */
namespace DorvaLin.Core.Framework.Common.Validation.Data
{
    public class ValidationIssue
    {
        public string Source { get; }
        public ValidationIssueLevel Level { get; }
        public string Message { get; }

        public ValidationIssue(string source, ValidationIssueLevel level, string message)
        {
            Source = source ?? string.Empty;
            Level = level;
            Message = message ?? string.Empty;
        }
    }
}
