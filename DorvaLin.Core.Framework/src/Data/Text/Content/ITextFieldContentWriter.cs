/*
 * Writes content back to a text field, updates it when the unformatted value changes, and reports
 * whether the field has dirty content.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Text.Content.Formats;
using LorleRix.Backend.Services.Text;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
    internal interface ITextFieldContentWriter
    {
        Task WriteContentAsync(ICoreField sourceField, TextFieldDescription description, ITextFieldContent content);

        void UpdateContentOnUnformattedValueChange(ICoreField sourceField, TextFieldDescription description);

        bool HasDirtyContent(ICoreField sourceField, TextFieldDescription description);
    }
}
