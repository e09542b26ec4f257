/*
 * Script data context that exposes one data object as its only item, named current, which is the
 * context item name SummaryItemConfiguration reads script inputs for. The item is created once in
 * the constructor and yielded on every enumeration.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
    public class ScriptPartialDataObjectContext : ScriptDataContextBase
    {
        private readonly CoreDataObjectScriptDataContextItem _contextItem;

        public ScriptPartialDataObjectContext(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, ICoreDataObject coreDataObject) : base(scriptPermissionOwnerFactory)
        {
            _contextItem = new CoreDataObjectScriptDataContextItem(scriptPermissionOwnerFactory, "current", coreDataObject);
        }

        protected override IEnumerable<IScriptDataContextItem> GetContextItems()
        {
            yield return _contextItem;
        }
    }
}
