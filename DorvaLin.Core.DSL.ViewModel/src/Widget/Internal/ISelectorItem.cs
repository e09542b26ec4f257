/*
 * Declares a selectable item identified by a string id, with a name, an icon and a color.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    public interface ISelectorItem
    {
        string Id { get; }

        string Name { get; }

        ICrossImage Icon { get; }

        Color Color { get; }
    }
}
