/*
 * Exposes the named context items a web app can read. Names lists them, Get fetches one by name,
 * Primary is the main item, and IsOfType checks whether a named item wraps a given IContextItem
 * type. Unload releases the whole context.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.WebApp.Context.Items;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Context {
    public interface IWebAppContext {
        IEnumerable<string> Names { get; }

        IWebAppContextItem Primary { get; }

        bool IsOfType<TContextItem>(string name)
            where TContextItem : class, Core.Framework.Context.Item.IContextItem;

        IWebAppContextItem Get(string name);

        void Unload();
    }
}
