/*
 * Holds immutable banner text and an optional tap command.
 */
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Layout
{
    public class BannerViewModel
    {
        public string Text { get; }
        public ICommand TapCommand { get; }

        public BannerViewModel(string text, ICommand tapCommand = null)
        {
            // A null text becomes an empty string, so Text is never null.
            Text = text ?? string.Empty;
            TapCommand = tapCommand;
        }
    }
}
