/*
 * Root of every rich text node. A node counts as invisible unless a subclass overrides
 * HasVisibleContent.
 */
namespace DorvaLin.Core.Framework.Common.Text.RichTexts
{
    public abstract class RichTextNode
    {
        public virtual bool HasVisibleContent()
        {
            return false;
        }
    }
}
