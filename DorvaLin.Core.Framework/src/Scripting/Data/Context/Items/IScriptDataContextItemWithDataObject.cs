/*
 * A script data context item that also exposes its underlying core data object.
 */
using System;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Scripting.Data.Context.Items
{
    public interface IScriptDataContextItemWithDataObject : IScriptDataContextItem, IDisposable
    {

        ICoreDataObject DataObject { get; }

    }
}
