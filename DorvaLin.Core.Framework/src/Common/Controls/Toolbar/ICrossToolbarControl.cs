/*
 * Toolbar whose items are replaced as one read-only collection.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Controls.Toolbar
{
    public interface ICrossToolbarControl : ICrossControl
    {
        IReadOnlyCollection<ICrossToolbarItem> Items { get; set; }
    }
}
