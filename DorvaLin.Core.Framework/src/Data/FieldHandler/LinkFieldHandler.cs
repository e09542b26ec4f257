/*
 * Exposes a link field as a lazily built ILinkValue whose lock state and right come from the
 * field's backing field. The constructor gathers every field the link reads or saves into
 * Dependencies. Any change to one of them only raises a change notification, so consumers read the
 * link value again. Values are never written through this handler.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
	internal sealed class LinkFieldHandler : IDependentFieldHandler
    {
		/// <summary>
		/// Built on the first ILinkValue read from the definition of the field passed on that call,
		/// then reused for every later read.
		/// </summary>
		private ILinkValue _linkValue;

		public FieldName FieldName => _fieldDefinition.FieldName;
		
		public DependentDataReferences Dependencies { get; }

		public FieldInputState? InputStateOverride => null;

		private readonly ICoreInternalLinkHandler _linkHandler;
		private readonly IFieldDefinition _fieldDefinition;
		private readonly ICoreLinkDefinition _linkDefinition;

		public LinkFieldHandler(
			ICoreInternalLinkHandler linkHandler,
			IFieldDefinition fieldDefinition,
			ICoreLinkDefinition linkDefinition)
		{
			_linkHandler = linkHandler;
			_fieldDefinition = fieldDefinition;
			_linkDefinition = linkDefinition;

			Dependencies = DependentDataReferences.WithFields(CollectDependentFieldNames());
		}

		/// <summary>
		/// Takes the guid, backing and caption fields plus any FieldsToSave entries, drops unset
		/// names and removes duplicates, so a backing field also listed in FieldsToSave is
		/// registered once.
		/// </summary>
		private IEnumerable<FieldName> CollectDependentFieldNames()
		{
			IEnumerable<FieldName> dependentFieldNames = new FieldName[]
			{
				_fieldDefinition.GuidField,
				_fieldDefinition.BackingField,
				_fieldDefinition.CaptionFromField
			};

			if (_fieldDefinition.FieldsToSave != null)
			{
				dependentFieldNames = dependentFieldNames.Union(
					_fieldDefinition.FieldsToSave.Select(fieldName => (FieldName) fieldName));
			}

			return dependentFieldNames
				.Where(fieldName => !string.IsNullOrEmpty(fieldName))
				.Distinct();
		}

		/// <summary>
		/// Not locked when no backing field is named; otherwise follows the backing field's lock.
		/// </summary>
		public bool IsLocked(IFieldHandlerField field)
		{
			return !string.IsNullOrEmpty(field.Definition.BackingField) &&
			       field.DependentFields.IsLocked(field.Definition.BackingField);
		}

		/// <summary>
		/// Falls back to FieldRight.Full when no backing field is named or its definition is not
		/// found.
		/// </summary>
		public FieldRight GetRight(IFieldHandlerField field)
		{
			if (!string.IsNullOrEmpty(field.Definition.BackingField))
			{
				IFieldDefinition backingFieldDefinition =
					field.DependentFields.GetDefinition(field.Definition.BackingField);

				if (backingFieldDefinition != null)
				{
					return backingFieldDefinition.Right;
				}
			}

			return FieldRight.Full;
		}

		/// <summary>
		/// Only ILinkValue is served; any other requested type gets default(T).
		/// </summary>
		public T GetValue<T>(IFieldHandlerField field)
		{
			if (typeof(T) == typeof(ILinkValue))
			{
				if (_linkValue == null)
				{
					_linkValue = new LinkValue(_linkHandler, field.Definition, _linkDefinition);
				}

				return (T) (object) _linkValue;
			}

			return default;
		}

		public void SetValue<T>(IFieldHandlerField field, T value)
		{
			return;
		}

		public void OnDependencyChanged(
			IFieldHandlerField field,
			DependentDataType changedDependencyType,
			ValueChangedEventArgs dependentFieldValueChangedEventArgs)
		{
			field.TriggerValueChangedWithoutOldValue();
		}
	}
}
