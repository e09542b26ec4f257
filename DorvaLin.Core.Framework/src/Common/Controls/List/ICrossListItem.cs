/*
 * Read-only row content for the auto-size list: icon, caption, description and whether a
 * navigation arrow shows.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Common.Controls.List
{
    public interface ICrossListItem
    {
        ICrossImage Icon { get; }

        string Caption { get; }
        string Description { get; }

        bool NavigationArrowVisible { get; }
    }
}
