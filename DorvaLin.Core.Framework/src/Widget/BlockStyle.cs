
/*
 * The block display styles a widget can take: inline or box.
 */
namespace DorvaLin.Core.Framework.Widget {
    public enum BlockStyle {

        Inline,

        Box

    }
}
