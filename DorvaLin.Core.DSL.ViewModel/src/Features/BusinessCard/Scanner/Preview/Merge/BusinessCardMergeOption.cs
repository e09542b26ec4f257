/*
 * One candidate value in a merge row, with a highlight flag. HasValue is false for both null and
 * empty strings.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Merge
{
    public class BusinessCardMergeOption
    {
        public string Value { get; }
        public bool Highlight { get; }
        public bool HasValue => !string.IsNullOrEmpty(Value);

        public BusinessCardMergeOption(string value, bool highlight)
        {
            Value = value;
            Highlight = highlight;
        }
    }
}
