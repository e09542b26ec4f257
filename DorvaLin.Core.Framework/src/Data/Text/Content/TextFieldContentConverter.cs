using System;
using System.IO;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Text.Content.Formats;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
    internal class TextFieldContentConverter : ITextFieldContentConverter
    {
        public async Task SetMessageToContentAsync(TextFieldContent content, Stream messageStream)
        {
            await MimeHtmlTextFieldContentConverter.SetMessageToContentAsync(content, messageStream);
        }

        public async Task<ConvertedPlainTextContent> ConvertContentToPlainTextAsync(ITextFieldContent content)
        {
            // Checked before the folder is touched, so unavailable or empty content never reads a
            // file.
            if (!content.Available || content.Empty)
            {
                return ConvertedPlainTextContent.Empty;
            }

            if (content.Folder.TryGetBodyWithMimeType("text/plain", out var body))
            {
                // Some Valvador Windows desktop clients wrongly reported that they've sent HTML, as there was a problem with body parts sorting
                // As we've found out, this occurs only if no attachments have been added to the body
                // This hack is for tackling cases in which the layout would be wrongly considered as empty
                // If plain text body content became HTML, we because of conversion would extract only certain tags, i.e. look for non-empty HTML
                bool emptyPlainText = await body.File.GetSizeAsync() == 0;
                if (content.Folder.TryGetBodyWithMimeType("text/html", out var htmlBody))
                {
                    var contentInfo = await HtmlTextFieldContentConverter.GetHtmlBodyInfoAsync(htmlBody);
                    return new ConvertedPlainTextContent(body.File, emptyPlainText && contentInfo.IsEmpty, contentInfo.ContainsFormatting);
                }
                // With no HTML body there is nothing to say the text is formatted.
                return new ConvertedPlainTextContent(body.File, emptyPlainText, false);
            }

            if (content.Folder.TryGetBodyWithMimeType("text/html", out body))
            {
                return await HtmlTextFieldContentConverter.ConvertHtmlBodyToPlainTextAsync(body);
            }
            return ConvertedPlainTextContent.Empty;
        }

        public async Task ConvertContentToMessageAsync(ITextFieldContent content, Stream outputStream)
        {
            await MimeHtmlTextFieldContentConverter.ConvertContentToMessageAsync(content, outputStream);
        }
    }
}
