using System;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// The field as seen by a handler: name, definition, related fields and data.
    /// </summary>
    public interface IFieldHandlerField
    {
        FieldName Name { get; }

        IFieldDefinition Definition { get; }

        IDependentFields DependentFields { get; }

        /// <summary>
        /// True when the owning object is an editable copy.
        /// </summary>
        bool Editing { get; }

        /// <summary>
        /// use with caution! could be a wrapped SavingDataObject
        /// changing values might be no good idea, but only traceling.
        /// </summary>
        internal IDataObject DataObject { get; }

        internal IObjectTypeDefinition ObjectTypeDefinition { get; }

        internal IFieldHandler Handler { get; }

        /// <summary>
        /// Raises a value change without an old value, for when it is unknown.
        /// </summary>
        internal void TriggerValueChangedWithoutOldValue();

        internal void TriggerValueChangedWithOldValue(object oldObjectValue);

        /// <summary>
        /// Dispose the result to end the period in which value changes are suppressed.
        /// </summary>
        internal IDisposable WithNoValueChange();
    }
}
