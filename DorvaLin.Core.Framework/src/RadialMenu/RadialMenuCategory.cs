/*
 * The explicit values start at 1000, so the default value, 0, matches no member.
 */
namespace DorvaLin.Core.Framework.RadialMenu
{
    internal enum RadialMenuCategory
    {

        Standard = 1000,
        Communication = 2000,
        Creation = 3000,
        Information = 4000

    }
}
