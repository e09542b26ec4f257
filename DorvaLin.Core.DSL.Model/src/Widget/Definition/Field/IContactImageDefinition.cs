using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    /// <summary>
    /// A field widget that also carries a list of actions.
    /// </summary>
    public interface IContactImageDefinition : IAbstractFieldDefinition
    {
        /// <summary>
        /// A list of Actions that can be performed for this field.
        /// </summary>
        IList<ActionProperty> Actions { get; set; }
    }
}
