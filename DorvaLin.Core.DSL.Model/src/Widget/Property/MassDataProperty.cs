/*
 * Keeps the given context item name in its own property and also passes it to the AbstractProperty
 * constructor.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class MassDataProperty : AbstractProperty
    {
        public string ContextItemName { get; set; }

        public MassDataProperty(string contextItemName) : base(contextItemName)
        {
            ContextItemName = contextItemName;
        }
    }
}
