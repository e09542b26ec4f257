/*
 * Exposes one core data object to scripts by name. The item is available only when that object is
 * not null, and only then does CreateScriptObject return a fresh ScriptCoreDataObject. It holds no
 * subscriptions, so Dispose has nothing to release.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting.Data.Context.Items
{
	class CoreDataObjectScriptDataContextItem : IScriptDataContextItemWithDataObject
	{
		public CoreDataObjectScriptDataContextItem(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, string name, ICoreDataObject coreDataObject)
		{
			_scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
			Name = name;
			DataObject = coreDataObject;
		}

		public string Name { get; }

		public bool Available => DataObject != null;

		public ICoreDataObject DataObject { get; }

		public ScriptObjectBase CreateScriptObject(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider)
		{
			// Returns null rather than throwing, so callers must check the result.
			if (!Available)
			{
				return null;
			}
			return new ScriptCoreDataObject(_scriptPermissionOwnerFactory, scriptExecutionOptionsProvider, DataObject);
		}

		public void Dispose()
		{
		}

		private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;
	}
}
