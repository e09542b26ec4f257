/*
 * Builds context items around a data object for a given in-app ID and source context. It comes in
 * two kinds: a plain data object item and a dossier mass-data item.
 */
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
    public interface ICustomContextItemFactory
    {
        /// <summary>
        /// DataObjectContextItem is the type NewContactPersonCommandHandler expects as a form's
        /// primary context item.
        /// </summary>
        DataObjectContextItem CreateDataObjectContextItem(string inAppId, 
                                                          IContext sourceContext, 
                                                          ICoreDataObject coreDataObject);

        DossierMassDataContextItem CreateDossierMassDataContextItem(string inAppId, 
                                                                    IContext sourceContext,
                                                                    ICoreDataObject coreDataObject);
    }
}
