/*
 * Collects the items a context exports: one main item plus items keyed by role. The export methods
 * return the same instance, so calls can be chained.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context
{
    public class ExportedContext : IExportedContext
    {
        private IDictionary<string, IContextItem> _contextItemsWithRoles;

        public ExportedContext ExportMain(IContextItem contextItem)
        {
            Main = contextItem;
            return this;
        }

        /// <summary>
        /// The role dictionary is created lazily, and exporting the same role again overwrites the
        /// earlier item.
        /// </summary>
        public ExportedContext ExportWithRole(string role, IContextItem contextItem)
        {
            if (_contextItemsWithRoles == null)
                _contextItemsWithRoles = new Dictionary<string, IContextItem>();

            _contextItemsWithRoles[role] = contextItem;
            return this;
        }

        public bool IsEmpty => Main == null && (_contextItemsWithRoles == null || !_contextItemsWithRoles.Any());

        public IContextItem Main { get; private set; }

        public bool TryGetWithRole(string role, out IContextItem contextItem)
        {
            contextItem = null;
            
            if (_contextItemsWithRoles != null)
                _contextItemsWithRoles.TryGetValue(role, out contextItem);

            // A role stored with a null item reports false, the same as a missing role.
            return contextItem != null;
        }
    }
}
