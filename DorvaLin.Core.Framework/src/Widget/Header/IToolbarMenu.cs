/*
 * A toolbar menu that is itself a toolbar item. It is tied to a contribution point, can be flagged
 * as default or primary, and holds command items.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Widget.Header {
    public interface IToolbarMenu : IToolbarItem {

        string ContributionPointId { get; }

        bool IsDefault { get; }

        bool IsPrimaryMenu { get; }

        IEnumerable<ICommandItem> Items { get; }
    }
}
