/*
 * A disposable set of named script context items that can be looked up by name and type. It raises
 * events when items are added or removed.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;

namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
    public interface IScriptDataContext : IDisposable
    {

        IEnumerable<IScriptDataContextItem> ContextItems { get; }

        bool TryGetContextItem<T>(string name, out T contextItem) where T : IScriptDataContextItem;

        event EventHandler<IScriptDataContextItem> Removed;
        event EventHandler<IScriptDataContextItem> Added;

    }
}
