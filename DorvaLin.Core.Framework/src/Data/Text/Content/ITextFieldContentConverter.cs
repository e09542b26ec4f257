/*
 * Converts text field content to and from a message stream, and to plain text.
 */
using System.IO;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Text.Content.Formats;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
    internal interface ITextFieldContentConverter
    {
        /// <summary>
        /// Writes into a concrete TextFieldContent, not the interface, from the message stream.
        /// </summary>
        Task SetMessageToContentAsync(TextFieldContent content, Stream messageStream);

        Task<ConvertedPlainTextContent> ConvertContentToPlainTextAsync(ITextFieldContent content);
        Task ConvertContentToMessageAsync(ITextFieldContent content, Stream outputStream);
    }
}
