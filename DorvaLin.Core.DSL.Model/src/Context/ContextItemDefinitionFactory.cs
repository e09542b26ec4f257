/*
 * Turns the context item type name read from the DSL into a new context item definition with only
 * its object type set. Everything else is left at defaults and filled in later.
 */
using System.Linq;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context
{
    /// <summary>
    /// Allows to create context items from elements and attibutes of the input XML file. Used by the deserialization routines
    /// </summary>
    public class ContextItemDefinitionFactory : IContextItemDefinitionFactory
    {
        /// <summary>
        /// The name is matched exactly, in ordinal and case-sensitive form. contextItemObjectType
        /// is passed on only for DataObject, DataObjectMassData, LastUsedMassData and
        /// DependentDataObjects. Every other branch ignores it, so it may be null for them.
        /// </summary>
        public ContextItemDefinition CreateContextItem(string contextItemType, ObjectType contextItemObjectType)
        {
            switch (contextItemType)
            {
                // Creates the base mass-data item itself, not one of its subclasses.
                case "MassData":
                    return new MassDataContextItemDefinition();
                case "DataObject":
                    return new DataObjectContextItemDefinition(contextItemObjectType);
                case "LinkedDataObject":
                    return new LinkedDataObjectContextItemDefinition();
                case "ParentDataObject":
                    return new ParentDataObjectContextItemDefinition();
                case "DataObjectMassData":
                    return new DataObjectMassDataContextItemDefinition(contextItemObjectType);
                case "DossierMassData":
                    return new DossierMassDataContextItemDefinition();
                case "LastUsedMassData":
                    return new LastUsedMassDataContextItemDefinition(contextItemObjectType);
                case "LinkMassData":
                    return new LinkMassDataContextItemDefinition();
                case "ViewObject":
                    return new ViewObjectContextItemDefinition();
                case "DependentParentDataObject":
                    return new DependentParentDataObjectContextItemDefinition();
                case "DependentDataObjects":
                    return new DependentDataObjectsContextItemDefinition(contextItemObjectType);
                case "Aggregation":
                    return new AggregationContextItemDefinition();
                // Any unmatched name gives null rather than an exception. This includes a
                // differently cased one such as "massdata" and a null type. Callers must be ready
                // for a null item.
                default:
                    // Be tolerant with unknown/unsupported context types
                    return null;
            }
        }

    }
}
