/*
 * Script data context whose items are data objects registered under names for a limited scope.
 * WithDataObject adds or replaces the item for a name and returns a handle whose disposal removes
 * that name again. Each change is reported through the base class's added and removed
 * notifications. GetContextItems exposes whatever items are registered at the moment it is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using DorvaLin.Core.Framework.Scripting.Permission;
namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
    public class ScriptDynamicDataContext : ScriptDataContextBase, IScriptDynamicDataContext
    {
        private readonly Dictionary<string, IScriptDataContextItem> _contextItems;

        internal ScriptDynamicDataContext(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory) : base(scriptPermissionOwnerFactory)
        {
            _contextItems = new Dictionary<string, IScriptDataContextItem>();
        }

        public IDisposable WithDataObject(string name, ICoreDataObject dataObject)
        {
            SetDataObject(name, dataObject);
            // Disposal removes whatever item holds the name at that time, so nesting two scopes
            // with one name leaves no item once the inner scope ends. A second dispose finds
            // nothing and raises no event.
            return new WithDataObjectDisposable(() => RemoveDataObject(name));
        }

        private void RemoveDataObject(string name)
        {
            if (_contextItems.TryGetValue(name, out IScriptDataContextItem item) && _contextItems.Remove(name))
            {
                OnContextItemRemoved(item);
            }
        }

        private void SetDataObject(string name, ICoreDataObject dataObject)
        {
            // Replacing an item reports the old one as removed before the new one is added.
            if (_contextItems.TryGetValue(name, out IScriptDataContextItem existingItem))
            {
                OnContextItemRemoved(existingItem);
            }

            var coreDataObjectScriptDataContextItem =
                new CoreDataObjectScriptDataContextItem(ScriptPermissionOwnerFactory, name, dataObject);
            
            _contextItems[name] = coreDataObjectScriptDataContextItem;
            OnContextItemAdded(coreDataObjectScriptDataContextItem);
        }

        protected override IEnumerable<IScriptDataContextItem> GetContextItems()
        {
            return _contextItems.Values;
        }

        private class WithDataObjectDisposable : IDisposable
        {
            private readonly Action _disposeAction;

            public WithDataObjectDisposable(Action disposeAction)
            {
                _disposeAction = disposeAction;
            }

            public void Dispose()
            {
                _disposeAction.Invoke();
            }
        }
    }
}
