/*
 * Tells whether a string contains HTML formatting rather than plain text.
 */
namespace DorvaLin.Core.DSL.ViewModel.HtmlNotes
{
    public interface IHtmlEvaluator
    {
        bool ContainsHtmlFormatting(string htmlString);
    }
}
