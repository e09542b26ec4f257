/*
 * Wraps a context item that enumerates data objects so scripts can reach it by name. Each call to
 * CreateScriptObject builds a new ScriptCoreMassData over the same item. Change notices from the
 * item are forwarded as this wrapper's Changed event. The subscription is made in the constructor
 * and removed in Dispose, so Dispose must be called to detach from the item.
 */
using System;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting.Data.Context.Items
{
	class CoreDataObjectEnumerableScriptDataContextItem : IScriptDataContextItemWithChangeDetection, IDisposable
	{
		public CoreDataObjectEnumerableScriptDataContextItem(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, IDefinitionRepository definitionRepository, string name, IContextItemWithDataObjectEnumerator contextItem)
		{
			Name = name;

			_scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
			_definitionRepository = definitionRepository;
			_contextItem = contextItem;
			_contextItem.ChangeDetected += OnContextItemChangeDetected;
		}

		public string Name { get; }

		/// <summary>
		/// Always reports available, unlike the single-object wrapper, whose availability depends
		/// on its data object.
		/// </summary>
		public bool Available => true;

		public event EventHandler Changed;

		public ScriptObjectBase CreateScriptObject(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider)
		{
			return new ScriptCoreMassData(_scriptPermissionOwnerFactory, _definitionRepository, scriptExecutionOptionsProvider, _contextItem, Name);
		}

		private void OnContextItemChangeDetected(IContextItemWithChangeDetection contextItem)
		{
			// Forwards with this wrapper as sender and empty arguments, so handlers do not receive
			// the source item that was passed in.
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			_contextItem.ChangeDetected -= OnContextItemChangeDetected;
		}

		private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;
		private readonly IDefinitionRepository _definitionRepository;
		private readonly IContextItemWithDataObjectEnumerator _contextItem;
	}
}
