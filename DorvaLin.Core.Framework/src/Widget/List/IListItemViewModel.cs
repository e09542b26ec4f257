/*
 * A list entry with a caption, a description and an icon, plus flags for whether it is selectable
 * and whether it navigates forward.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Widget.List {
    public interface IListItemViewModel {

        string Caption { get; }

        string Description { get; }

        ICrossImage Icon { get; }

        bool Selectable { get; }

        bool NavigatesForward { get; }

    }
}
