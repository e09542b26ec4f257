/*
 * Writable text content folder that sets or removes bodies and adds resources.
 */
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
    public interface IEditingTextContentFolder : ITextContentFolder
    {
        void SetBody(TextContentBody body);
        void RemoveBody(TextContentBody body);

        void AddResource(TextContentResource resource);
    }
}
