/*
 * Decides whether an HTML string carries formatting beyond plain structure. It narrows the input
 * to the body content, collects every opening tag, and reports true if any tag is not one of the
 * bare structural tags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VelreRa.Extensions;

namespace DorvaLin.Core.DSL.ViewModel.HtmlNotes
{
    public class HtmlEvaluator : IHtmlEvaluator
    {
        /// <summary>
        /// Greedy and single-line, so the group runs from the first body start tag to the last
        /// closing body tag, across line breaks.
        /// </summary>
        private readonly Regex _getBodyRegex = new Regex("(?s)<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// Matches opening and self-closing tags only; a tag whose second character is a slash,
        /// such as a closing tag, is skipped.
        /// </summary>
        private readonly Regex _getHtmlTagsRegex = new Regex("<[^/>][^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// Only br, p, div and span without attributes count as plain: "&lt;p&gt;" and "&lt;br
        /// /&gt;" match, while "&lt;p class='x'&gt;" or "&lt;pre&gt;" do not and so count as
        /// formatting.
        /// </summary>
        private readonly Regex _tagsNotConsideredAsFormattingRegex = new Regex(@"<(br|p|div|span)[\s]*[/]?>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public bool ContainsHtmlFormatting(string htmlString)
        {
            if(htmlString == null)
            {
                return false;
            }

            var htmlBody = GetHtmlBody(htmlString);
            var htmlTags = GetAllHtmlTags(htmlBody);
            return htmlTags.Any(IsTagConsideredAsFormatting);
        }

        private IEnumerable<string> GetAllHtmlTags(string htmlString)
        {
            var tagMatches = _getHtmlTagsRegex.Matches(htmlString);
            return tagMatches.Cast<object>().Select(match => match.ToString());
        }

        private bool IsTagConsideredAsFormatting(string htmlTag)
        {
            var isNotConsideredAsFormatting = _tagsNotConsideredAsFormattingRegex.Match(htmlTag);
            return !isNotConsideredAsFormatting.Success;
        }

        private string GetHtmlBody(string htmlString)
        {
            var bodyMatch = _getBodyRegex.Match(htmlString);
            if(!bodyMatch.Success || bodyMatch.Groups.Count <= 1)
            {
                // With no body element, the whole input is searched, so HTML fragments are handled
                // as well.
                return htmlString;
            }
            return bodyMatch.Groups[1].ToString();
        }
    }
}
