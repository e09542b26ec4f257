using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A general purpose header that shows data about dossiers.
    /// </summary>
    public class DossierMassDataContextItemDefinition : MassDataContextItemDefinition
    {
        /// <summary>
        ///  Optional. All the object-types that should be visible in the mass data
        /// </summary>
        public IReadOnlyCollection<ObjectType> VisibleTypes { get; set; }
    }
}
