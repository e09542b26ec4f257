/*
 * Block separator. It always counts as visible, but adds an empty string between the newlines of
 * RichText's plain-text form.
 */
namespace DorvaLin.Core.Framework.Common.Text.RichTexts.Structure
{
    public class RichTextHorizontalRule : RichTextStructureNode
    {
        public override bool HasVisibleContent()
        {
            return true;
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
