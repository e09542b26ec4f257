/*
 * Holds a page value that is already a finished display string.
 */
namespace DorvaLin.Core.Watch.Content.PageValue
{
    public class FormattedWatchPageValue : WatchPageValue
    {
        public string DisplayValue { get; }

        public FormattedWatchPageValue(string displayValue)
        {
            DisplayValue = displayValue;
        }
    }
}
