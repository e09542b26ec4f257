/*
 * A script data context item that also exposes a Changed event.
 */
using System;

namespace DorvaLin.Core.Framework.Scripting.Data.Context.Items
{
    public interface IScriptDataContextItemWithChangeDetection : IScriptDataContextItem, IDisposable
    {

        event EventHandler Changed;

    }
}
