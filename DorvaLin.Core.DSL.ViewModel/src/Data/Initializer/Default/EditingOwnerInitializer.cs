/*
 * Nests a new data object into the editing context of its direct ancestor, using the link
 * definition that leads from that ancestor.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
    public class EditingOwnerInitializer : IDataObjectInitializer
    {
        public async Task InitializeDataObjectAsync(ICoreDataObject coreDataObject,
            IDataObjectInitializationParameters initializationParameters)
        {
            // Comparing with true treats missing ancestor data as having no ancestors, so the
            // object is left alone.
            if (initializationParameters.AncestorDataObjects?.HasAncestors == true &&
                initializationParameters.LinkDefinitionFromDirectAncestor != null)
            {
                var directAncestor = initializationParameters.AncestorDataObjects.DirectAncestor;
                // Nesting happens only when the direct ancestor is itself an editing object.
                if (directAncestor.IsEditingObject)
                {
                    await directAncestor.Editing.NestAsync(coreDataObject,
                        initializationParameters.LinkDefinitionFromDirectAncestor);
                }
            }
        }
    }
}
