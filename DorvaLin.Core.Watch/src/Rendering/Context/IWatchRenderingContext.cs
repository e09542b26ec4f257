/*
 * Declares the state renderers share: the current form, a hash, collected focus conditions, and
 * lookups for a data object and named mass data.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Watch.Content.Focus;

namespace DorvaLin.Core.Watch.Rendering.Context
{
    public interface IWatchRenderingContext
    {
        FormDefinition CurrentForm { get; }

        string Hash { get; }

        IEnumerable<WatchPageFocusCondition> PageFocusConditions { get; }

        bool TryGetDataObject(out ICoreDataObject coreDataObject);

        bool TryGetMassData(string name, out ICoreMassData coreMassData);

        /// <summary>
        /// Options are keyed by string and typed by the caller; the Try methods report success
        /// through their bool.
        /// </summary>
        void SetOption<T>(string key, T value);

        bool TryGetOption<T>(string key, out T value);

        void AddPageFocusCondition(WatchPageFocusCondition condition);
    }
}
