/*
 * Script data context that accepts a named data object and returns an IDisposable for each
 * binding.
 */
using System;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Scripting.Data.Context {
    public interface IScriptDynamicDataContext : IScriptDataContext {
        IDisposable WithDataObject(string name, ICoreDataObject dataObject);
    }
}
