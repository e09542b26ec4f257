/*
 * View model for one merge row, pairing a left and a right merge option.
 */
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Merge
{
    public class BusinessCardMergePositionListItemViewModel : BaseViewModel
    {
        public BusinessCardMergeOption LeftValue { get; }
        public BusinessCardMergeOption RightValue { get; }

        /// <summary>
        /// A null option or a null value counts as empty. A space is added only when both sides are
        /// non-empty, so "Jane" + "Doe" gives "Jane Doe" and "Jane" + "" gives "Jane".
        /// </summary>
        public string StringValue
        {
            get
            {
                var left = LeftValue?.Value ?? string.Empty;
                var right = RightValue?.Value ?? string.Empty;

                if (!string.IsNullOrEmpty(left) && !string.IsNullOrEmpty(right))
                {
                    return $"{left} {right}";
                }

                return $"{left}{right}";
            }
        }

        public BusinessCardMergePositionListItemViewModel(BusinessCardMergeOption leftValue, BusinessCardMergeOption rightValue)
        {
            LeftValue = leftValue;
            RightValue = rightValue;
        }
    }
}
