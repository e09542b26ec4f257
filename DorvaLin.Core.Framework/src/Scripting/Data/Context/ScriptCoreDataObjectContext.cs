/*
 * Supplies a script data context with a single item, built once in the constructor from the given
 * core data object with the name "do". Every enumeration of GetContextItems returns that same
 * item.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
    public class ScriptCoreDataObjectContext : ScriptDataContextBase
    {
        #region Fields

        private readonly CoreDataObjectScriptDataContextItem _contextItem;

        #endregion

        #region Constructor

        public ScriptCoreDataObjectContext(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            ICoreDataObject coreDataObject) : base(scriptPermissionOwnerFactory)
        {
            // The same permission owner factory goes both to the base class and to the item.
            _contextItem = new CoreDataObjectScriptDataContextItem(scriptPermissionOwnerFactory, "do", coreDataObject);
        }

        #endregion

        #region Methods

        protected override IEnumerable<IScriptDataContextItem> GetContextItems()
        {
            yield return _contextItem;
        }

        #endregion
    }
}
