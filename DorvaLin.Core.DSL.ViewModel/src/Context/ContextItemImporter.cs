/*
 * Converts an exported context item into the kind of item that an importing definition expects,
 * when the two have different shapes. Import checks the definition type and the exported item type
 * in a fixed order, and the first case that applies returns. The injected factory builds each new
 * item from the definition and the exported item, and the item is then initialised from a selected
 * data object or a data-object reference. Any other pairing gets the exported item back unchanged.
 */
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using IContextItem = DorvaLin.Core.Framework.Context.Item.IContextItem;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
    public class ContextItemImporter : IContextItemImporter
    {
        private readonly IContextItemFactory _contextItemFactory;

        public ContextItemImporter(IContextItemFactory contextItemFactory)
        {
            _contextItemFactory = contextItemFactory;
        }

        /// <summary>
        /// The checks run in order and the first that applies returns. Each check needs a non-null
        /// selection or reference, so a mass-data item with nothing selected falls through to the
        /// unchanged return at the end.
        /// </summary>
        public DorvaLin.Core.Framework.Context.Item.IContextItem Import(FormState formState, ContextItemDefinition importedContextItemDefinition, DorvaLin.Core.Framework.Context.Item.IContextItem exportedContextItem)
        {
            if (importedContextItemDefinition is DataObjectContextItemDefinition)
            {
                if (exportedContextItem is IMassDataContextItem exportedContextItemAsMassDataContextItem && exportedContextItemAsMassDataContextItem.SelectedDataObject != null)
                {
                    return CreateDataObjectContextItemWithCoreDataObject(formState, (DataObjectContextItemDefinition)importedContextItemDefinition, exportedContextItem,
                        exportedContextItemAsMassDataContextItem.SelectedDataObject);
                }
            }

            if (importedContextItemDefinition is DossierMassDataContextItemDefinition)
            {
                // An item that carries its own data-object reference is checked before the
                // mass-data case. If an item offers both a reference and a selection, the
                // reference becomes the dossier source.
                if (exportedContextItem is IContextItemWithDataObject exportedContextItemWithDataObject && exportedContextItemWithDataObject.CoreDataObjectReference != null)
                {
                    return CreateDossierContextItemWithSource(
                        importedContextItemDefinition, exportedContextItem, exportedContextItemWithDataObject.CoreDataObjectReference);
                }
            }

            if (importedContextItemDefinition is DossierMassDataContextItemDefinition)
            {
                if (exportedContextItem is IMassDataContextItem exportedContextItemAsMassDataContextItem && exportedContextItemAsMassDataContextItem.SelectedDataObject != null)
                {
                    // ignore exportedContextItem in case its actually an instance of the same type
                    if (!(exportedContextItem is DossierMassDataContextItem))
                    {
                        // A selection has no reference of its own, so a new reference is wrapped
                        // around the selected object.
                        return CreateDossierContextItemWithSource(
                            importedContextItemDefinition, exportedContextItem, new CoreDataObjectReference(exportedContextItemAsMassDataContextItem.SelectedDataObject));
                    }
                }
            }

            // The exported item is returned as-is for other definition types and for items with no
            // usable selection or reference.
            return exportedContextItem;
        }

        private IContextItem CreateDataObjectContextItemWithCoreDataObject(FormState formState, DataObjectContextItemDefinition importedContextItemDefinition, DorvaLin.Core.Framework.Context.Item.IContextItem exportedContextItem, ICoreDataObject exportedCoreDataObject)
        {
            var dataObjectContextItem = _contextItemFactory.CreateContextItem<DataObjectContextItem>(importedContextItemDefinition, exportedContextItem);
            // The second argument is true only while the form is in the Edit state.
            dataObjectContextItem.InitializeFromDataObject(exportedCoreDataObject, formState == FormState.Edit);
            return dataObjectContextItem;
        }

        private IContextItem CreateDossierContextItemWithSource(ContextItemDefinition importedContextItemDefinition, DorvaLin.Core.Framework.Context.Item.IContextItem exportedContextItem, CoreDataObjectReference exportedCoreDataObjectReference)
        {
            var dossierMassDataContextItem = _contextItemFactory.CreateContextItem<DossierMassDataContextItem>(importedContextItemDefinition, exportedContextItem);
            dossierMassDataContextItem.InitializeDataObjectSource(exportedCoreDataObjectReference);
            return dossierMassDataContextItem;
        }
    }
}
