using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A header that shows links of a certain type.
    /// </summary>
    public class LinkMassDataContextItemDefinition : MassDataContextItemDefinition
    {
        /// <summary>
        /// Selects the context item from which is used to look up links. It can be a <see cref="DataObjectMassDataContextItemDefinition"/> or a 
        /// <see cref="LinkedDataObjectContextItemDefinition"/>.
        /// </summary>
        public string SourceContextItemName { get; set; }

        /// <summary>
        /// Optional. The object type of the objects to create the link from.
        /// </summary>
        public ObjectType SourceObjectType { get; set; }

        /// <summary>
        /// The object type of the objects to link to.
        /// </summary>
        public ObjectType TargetObjectType { get; set; }

        /// <summary>
        /// Optional. Attributes a new link object must have.
        /// </summary>
        public IList<string> Attributes { get; set; }

        /// <summary>
        /// Optional. The direction this link goes between the selected item and the target. Only specify
        /// this, if you don't want the link to apply in both directions.
        /// </summary>
        public LinkDirection? LinkDirection { get; set;}

        /// <summary>
        /// Optional. A list of roles the source item must have.
        /// </summary>
        public IList<string> SourceRoles { get; set; }

        /// <summary>
        /// Optional. A list of roles a link object must have.
        /// </summary>
        public IList<string> TargetRoles { get; set; }
    }
}
