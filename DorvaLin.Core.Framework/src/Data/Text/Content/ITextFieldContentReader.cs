/*
 * Reads the content of a text field asynchronously, given the field's TextFieldDescription.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Text.Content.Formats;
using LorleRix.Backend.Services.Text;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
    internal interface ITextFieldContentReader
    {
        Task<ITextFieldContent> ReadContentAsync(ICoreField coreField, TextFieldDescription description);
    }
}
