/*
 * Header control with a title, separate left and right collections of action items and a progress
 * bar, all of them settable.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    public interface ICrossHeaderControl : ICrossControl
    {
        string Title { get; set; }
        /// <summary>
        /// Each side's actions are swapped as a whole read-only collection, since the setter takes
        /// an IReadOnlyCollection and no add or remove exists.
        /// </summary>
        IReadOnlyCollection<ICrossHeaderActionItem> LeftActions { get; set; }
        IReadOnlyCollection<ICrossHeaderActionItem> RightActions { get; set; }

        IProgressBar ProgressBar { get; set; }
    }
}
