using System;
using System.Threading.Tasks;

using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
	/// <summary>
	/// Context item representing a data object which is link-related to another object.
	/// </summary>
	public class LinkedDataObjectContextItem: SecondaryDataObjectContextItemBase, IContextItemWithFieldDependency
	{
		#region Private fields

		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

		private ObjectType _objectType;
		private ICoreField _sourceLinkField;
		private ILinkValue _sourceLinkValue;

		#endregion

		#region Properties

		private new LinkedDataObjectContextItemDefinition Definition
		{
			get { return (LinkedDataObjectContextItemDefinition)base.Definition; }
		}

		/// <summary>
		/// The name of the source context item.
		/// </summary>
		protected override string SourceContextItemName
		{
			get { return Definition.SourceContextItemName; }
		}

		/// <summary>
		/// The type of the referenced object.
		/// </summary>
		public override ObjectType ObjectType
		{
			// The resolved type is cached in _objectType; until a link value sets it, it is
			// derived from the source item's type definition and may stay null.
			get { return _objectType ?? ResolveObjectType(); }
		}

		/// <summary>
		/// The name of the link field in the object returned by the source context item that is referenced by this context item. 
		/// Can be empty if the source context item is not specified.
		/// </summary>
		public FieldName DependentFieldName
		{
			get { return Definition.LinkFieldName; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates the context item.
		/// </summary>
		/// <param name="objectTypeDefinitionRepository">The object type definition repository.</param>
		/// <param name="progressTracker">The optional progress tracker.</param>
		public LinkedDataObjectContextItem(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IProgressTracker progressTracker = null) :
				base(progressTracker)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Resolves the type of the referenced object.
		/// </summary>
		/// <returns>The type of the referenced object.</returns>
		private ObjectType ResolveObjectType()
		{
			if (SourceContextItem == null)
				return null;

			if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(SourceContextItem.ObjectType, out var objectTypeDefinition))
				return null;

			// A missing field list or an unknown link field name means the target type cannot be
			// determined, and null is returned without caching.
			if (objectTypeDefinition.Fields == null || !objectTypeDefinition.Fields.TryGetValue(Definition.LinkFieldName, out var fieldDefinition))
				return null;

			_objectType = fieldDefinition?.TargetObjectType;
			return _objectType;
		}

		#endregion

		#region SecondaryDataObjectContextItemBase Members

		/// <summary>
		/// Initializes the changed source context after its data loading is finished.
		/// </summary>
		protected override void InitializeSource()
		{
			// Both fields stay null when the source item, its data object or the link field is
			// missing; every later step checks for that.
			_sourceLinkField = SourceContextItem?.DataObject?[Definition.LinkFieldName];
			_sourceLinkValue = _sourceLinkField?.GetValue<ILinkValue>();
		}

		/// <summary>
		/// Overridden in inheritors to create a core data object reference to the referenced data object.
		/// </summary>
		/// <returns>The core data object reference.</returns>
		protected override async Task<CoreDataObjectReference> CreateCoreDataObjectReferenceAsync()
		{
			// When the source object has no value in the link field, there is no referenced
			// object, so the reference is null and nothing is loaded.
			if (_sourceLinkValue == null)
				return null;

			// The type is taken from the link value itself, overwriting any type resolved from the
			// field definition, since the actual link can target a more specific type.
			_objectType = _sourceLinkValue.TargetObjectType;

			var link = await _sourceLinkValue.GetLinkAsync();
			// A link value may exist without an actual link, for example when the field is empty;
			// this yields no reference.
			if (link == null)
				return null;

			var targetCoreDataObject = await link.GetTargetCoreDataObjectAsync();
			return targetCoreDataObject == null ? null : new CoreDataObjectReference(targetCoreDataObject);
		}

		/// <summary>
		/// Overridden in inheritors to return the GUID of the referenced data object.
		/// </summary>
		/// <returns>The GUID.</returns>
		protected override async Task<GUID> GetGuidAsync()
		{
			if (_sourceLinkValue == null)
				return null;

			// The type is updated here as well, so ObjectType matches the link even if only the
			// GUID is requested.
			_objectType = _sourceLinkValue.TargetObjectType;

			var link = await _sourceLinkValue.GetLinkAsync();
			return link?.TargetGuid;
		}

		/// <summary>
		/// Registers to the source change notifications.
		/// </summary>
		protected override void RegisterChangeListener()
		{
			// Only a present link value can raise changes, so the subscription is skipped when the
			// source has no link field.
			if (_sourceLinkValue != null)
				_sourceLinkValue.Changed += OnSourceLinkValueChanged;
		}

		/// <summary>
		/// Unregisters from the source change notifications.
		/// </summary>
		protected override void UnregisterChangeListener()
		{
			if (_sourceLinkValue != null)
				_sourceLinkValue.Changed -= OnSourceLinkValueChanged;
		}

		#endregion

		#region Event handling

		private void OnSourceLinkValueChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
		{
			// Clearing the link removes the object immediately; any other change reloads it
			// through the event's deferral so the asynchronous reload is awaited by the sender.
			if (eventArgs.Change == CoreLinkChange.Removed)
				HandleDataObjectRemoved();
			else
				eventArgs.ExecuteDeferral(HandleDataObjectChangedAsync);
		}

		#endregion
	}
}
