/*
 * Orders validation issues so nulls go after every issue and Error issues go before issues of
 * other levels, while issues of the same level compare as 0.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Validation.Data
{
    public class ValidationIssuePriorityComparer : IComparer<ValidationIssue>
    {
        /// <summary>
        /// Stateless shared instance.
        /// </summary>
        public static readonly ValidationIssuePriorityComparer Default =
            new ValidationIssuePriorityComparer();

        public int Compare(ValidationIssue left, ValidationIssue right)
        {
            if (left == null && right == null)
            {
                return 0;
            }

            if (left == null)
            {
                return 1;
            }

            if (right == null)
            {
                return -1;
            }

            if (left.Level == right.Level)
            {
                return 0;
            }

            if (left.Level == ValidationIssueLevel.Error)
            {
                return -1;
            }

            // Reached when the levels differ and left is not Error, so left sorts after right.
            return 1;
        }
    }
}
