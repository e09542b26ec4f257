namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Base class for widget properties that refer to context items.
    /// </summary>
    public abstract class ContextItemProperty : AbstractProperty
    {
        /// <summary>
        /// Gets the name of the context item.
        /// </summary>
        public string ContextItemName { get; }

        /// <summary>
        /// Constructs a new context item property with the given context item name.
        /// </summary>
        /// <param name="contextItemName">The name of the context item.</param>
        protected ContextItemProperty(string contextItemName) : base(contextItemName)
        {
            // The same name is also handed to the base as the raw value. Null and empty names are
            // stored as given.
            ContextItemName = contextItemName;
        }
    }
}
