/*
 * Turns a user search term into a case-insensitive regular expression that may match anywhere in a
 * text. Runs of whitespace and the wildcard characters loosen the match.
 */
using System;
using System.Text.RegularExpressions;

namespace VelreRa.Util
{
    public class SearchTermMatcher
    {
        private static readonly Regex _matchMultipleEscapedWhitespaces = new Regex(@"(\\\s)+");
        private static readonly Regex _matchWideSearchChars = new Regex(@"(%|\\\*)");

        private readonly string _pattern;

        public SearchTermMatcher(string searchTerm)
        {
            if (searchTerm == null)
                return;

            SearchTerm = searchTerm;

            _pattern = Regex.Escape(searchTerm);
            // Regex.Escape writes a space as "\ ", so "foo bar*" becomes "foo\ bar\*". This step
            // turns it into "foo.*\sbar\*", and the wildcard step then gives "foo.*\sbar.*".
            _pattern = _matchMultipleEscapedWhitespaces.Replace(_pattern, @".*\s");
            // not correct, but easier handling of user input 
            _pattern = _matchWideSearchChars.Replace(_pattern, @".*");
        }

        public string SearchTerm { get; }

        public bool DoesMatchSearchTerm(string text)
        {
            // A matcher built from null has no pattern and matches nothing.
            if (text == null || SearchTerm == null)
            {
                return false;
            }

            return Regex.IsMatch(text, _pattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
        }
    }
}
