namespace DorvaLin.Core.Framework.WebApp.State.Items
{
	using System;
	using DorvaLin.Core.Framework.Context.Item;
	using Data;
	using Interop;
	using Newtonsoft.Json.Linq;
	using LorleRix.DomainEntity;

	/// <summary>
	/// The field wrapper is created lazily and is rebuilt after the context item's data object is
	/// replaced.
	/// </summary>
	public sealed class WebAppFieldStateItem : WebAppDynamicStateItemBase, IWebAppUpdateableStateItem
	{
		readonly IWebAppDataFactory _webAppDataFactory;

		readonly IContextItemWithDataObject _contextItem;

		readonly FieldName _fieldName;

		IWebAppField _field;

		bool _fieldListenerRegistered;

		bool _listenerRequested;

		public object InteropObject => TryGetCurrentField(out var @field) ? @field.InteropObject : null;
		
		internal WebAppFieldStateItem(IWebAppDataFactory webAppDataFactory, IContextItemWithDataObject contextItem, FieldName fieldName)
		{
			_webAppDataFactory = webAppDataFactory;
			_contextItem = contextItem;
			_fieldName = fieldName;

			// Subscribed in the constructor, not lazily like the field listener, so a replacement
			// is caught even before anyone listens. It is only removed in Unload.
			RegisterDataObjectReplaceListener();
		}

		bool TryGetCurrentField(out IWebAppField field)
		{
			// If there is no current field reference, try to create one
			// But could still be null if no data object exists
			if (_field == null && _contextItem.DataObject != null)
				_field = _webAppDataFactory.CreateCoreField(_contextItem.DataObject, _fieldName);

			field = _field;
			return field != null;
		}

		// Register listener if a field is available
		protected override void RegisterListener()
		{
			_listenerRequested = true;
			RegisterFieldChangeListener();
		}

		protected override void UnregisterListener()
		{
			_listenerRequested = false;
			UnregisterFieldChangeListener();
		}
		
		void RegisterFieldChangeListener()
		{
			// Prevent double registration, and do nothing if field is not available
			if (_fieldListenerRegistered || !TryGetCurrentField(out var field))
				return;

			field.Changed += OnFieldChanged;
			_fieldListenerRegistered = true;
		}

		void UnregisterFieldChangeListener()
		{
			// Checks _field directly rather than calling TryGetCurrentField, so that unregistering
			// never creates a field.
			if (!_fieldListenerRegistered || _field == null)
				return;

			_field.Changed -= OnFieldChanged;
			_fieldListenerRegistered = false;
		}

		void OnFieldChanged(object sender, EventArgs eventArgs)
		{
			NotifyChange();
		}

		void RegisterDataObjectReplaceListener()
		{
			// Register for data object replacement if context item supports that, may unregister field listener
			if (_contextItem is IContextItemWithReplaceableDataObject replaceableDataObj)
				replaceableDataObj.DataObjectReplaced += OnDataObjectReplaced;
		}

		void UnregisterDataObjectReplaceListener()
		{
			if (_contextItem is IContextItemWithReplaceableDataObject replaceableDataObj)
				replaceableDataObj.DataObjectReplaced -= OnDataObjectReplaced;
		}

		void OnDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
		{
			// Unregister field change listener (because could be a new field that also needs one) and invalidate
			// current field instance
			var listenerWasRegistered = _listenerRequested;
			UnregisterFieldChangeListener();
			// The old field is unloaded before the reference is dropped, so it releases its own
			// resources before a new one is created for the new data object.
			_field?.Unload();
			_field = null;

			// Re-register field change listener if one was requested for this instance - will create a new
			// field instance
			if (listenerWasRegistered)
				RegisterFieldChangeListener();

			// Wholesale notify consumers that this state item has changed, with a new field instance
			NotifyChange();
		}
		
		/// <summary>
		/// Updates are silently dropped when there is no data object.
		/// </summary>
		public void UpdateFromJson(JToken newStateJson)
		{
			// If field doesn't exist, do nothing
			if (!TryGetCurrentField(out var field))
				return;

			// Update field from updated state JSON
			field.UpdateFromJson(newStateJson);
		}

		public override void Unload()
		{
			// Also drops the replace subscription taken in the constructor; without this the
			// context item keeps this object alive.
			UnregisterDataObjectReplaceListener();
			UnregisterFieldChangeListener();
			_field?.Unload();
			
			base.Unload();
		}
	}
}
