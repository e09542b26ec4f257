/*
 * Abstract base for a script data context whose named items come from subclasses through an
 * overridable enumeration, which is empty by default. Lookup by type and case-insensitive name and
 * disposal of all items both go through ContextItems, which re-runs GetContextItems on each
 * access. Subclasses raise the Added and Removed events through the protected helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
    public abstract class ScriptDataContextBase : IScriptDataContext, IDisposable
    {
        public IEnumerable<IScriptDataContextItem> ContextItems => GetContextItems();
        protected readonly IScriptPermissionOwnerFactory ScriptPermissionOwnerFactory;
        public event EventHandler<IScriptDataContextItem> Removed;
        public event EventHandler<IScriptDataContextItem> Added;

        public ScriptDataContextBase(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory)
        {
            ScriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
        }

        /// <summary>
        /// Returns the first item of type T whose Name matches ignoring case, so with duplicate
        /// names the enumeration order decides. On no match the out value is default(T) and the
        /// result is false.
        /// </summary>
        public bool TryGetContextItem<T>(string name, out T contextItem) where T : IScriptDataContextItem
        {
            foreach (var item in ContextItems.OfType<T>())
            {
                if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    contextItem = item;
                    return true;
                }
            }

            contextItem = default(T);
            return false;
        }

        /// <summary>
        /// Subclasses override this to supply items; the base yields none, so lookups fail and
        /// Dispose does nothing.
        /// </summary>
        protected virtual IEnumerable<IScriptDataContextItem> GetContextItems()
        {
            return Enumerable.Empty<IScriptDataContextItem>();
        }

        protected void OnContextItemAdded(IScriptDataContextItem contextItem)
        {
            Added?.Invoke(this, contextItem);
        }

        protected void OnContextItemRemoved(IScriptDataContextItem contextItem)
        {
            Removed?.Invoke(this, contextItem);
        }

        /// <summary>
        /// Disposes each item the enumeration yields at call time, without removing any item or
        /// raising Removed.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var contextItem in ContextItems)
            {
                contextItem.Dispose();
            }
        }
    }
}
