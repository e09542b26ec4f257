/*
 * Describes one change-event argument that refers to either a form field or a data object context
 * item. The factory methods fill only the member that matches Type and leave the other null.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Form.Event
{
    public class FormChangeEventArgument
    {
        public FormChangeEventArgumentType Type { get; }

        public FieldProperty Field { get; }

        public DataObjectContextItemProperty ContextItem { get; }

        /// <summary>
        /// Builds a Field argument; ContextItem is null.
        /// </summary>
        public static FormChangeEventArgument CreateFieldArgument(FieldProperty fieldProperty)
        {
            return new FormChangeEventArgument(FormChangeEventArgumentType.Field, fieldProperty, null);
        }

        /// <summary>
        /// Builds a ContextItem argument; Field is null.
        /// </summary>
        public static FormChangeEventArgument CreateContextItemArgument(DataObjectContextItemProperty dataObjectProperty)
        {
            return new FormChangeEventArgument(FormChangeEventArgumentType.ContextItem, null, dataObjectProperty);
        }

        public FormChangeEventArgument(FormChangeEventArgumentType type, FieldProperty fieldReference, DataObjectContextItemProperty dataObjectReference)
        {
            Type = type;
            Field = fieldReference;
            ContextItem = dataObjectReference;
        }
    }
}
