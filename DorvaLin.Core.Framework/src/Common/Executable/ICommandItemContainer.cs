/*
 * Exposes command items along with an event about changes in their visibility.
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Executable {
    public interface ICommandItemContainer {
        IEnumerable<ICommandItem> CommandItems { get; }
        event EventHandler? CommandItemVisibilityChanged;
    }
}
