namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Widget property that bind to a DataObjectList context item
    /// Example definiton:     <code>"dataObject" : { "contextItemName" : "Data_Object_Context_Item" }</code>
    /// </summary>
    public class DataObjectProperty : AbstractProperty
    {
        public string ContextItemName { get; set; }

        /// <summary>
        /// The context item name goes both to the base class and into ContextItemName.
        /// </summary>
        public DataObjectProperty(string contextItemName) : base(contextItemName)
        {
            ContextItemName = contextItemName;
        }
    }
}
