/*
 * Carries a field's new content as a deferred loader, either wrapping content already known or
 * calling a supplied function. GetNewContentAsync just awaits that loader.
 */
namespace DorvaLin.Core.Framework.Data.Text
{
    using System;
    using System.Threading.Tasks;
    using Content;

    /// <summary>
    /// Event-Argumente für das <cref name="ITextValue.ContentChanged"/>-Event.
    /// </summary>
    public class TextValueContentChangedEventArgs : EventArgs
    {
        private readonly Func<Task<ITextFieldContent>> _content;

        internal static TextValueContentChangedEventArgs CreateFromNewContent(ITextFieldContent content)
        {
            // Wraps known content in a completed task, so no load happens.
            return new TextValueContentChangedEventArgs(() => Task.FromResult(content));
        }

        internal static TextValueContentChangedEventArgs CreateFromFunc(Func<Task<ITextFieldContent>> contentFunc)
        {
            // The function runs on each GetNewContentAsync call; with GetContentAsync as the
            // function, every call reads the content again.
            return new TextValueContentChangedEventArgs(contentFunc);
        }
        
        private TextValueContentChangedEventArgs(Func<Task<ITextFieldContent>> content)
        {
            _content = content;
        }

        /// <summary>
        /// Lädt den neuen Inhalt als <cref name="ITextFieldContent"/>.
        /// </summary>
        public async Task<ITextFieldContent> GetNewContentAsync()
        {
            return await _content();
        }
    }
}
