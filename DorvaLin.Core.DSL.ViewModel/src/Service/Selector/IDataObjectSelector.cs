using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Service.Selector
{
    /// <summary>
    /// Handles the selection of DataObjects via the internal smart search
    /// </summary>
    public interface IDataObjectSelector
    {
        /// <summary>
        /// Used within the filtered external data search process to select the needed data objects.
        /// </summary>
        Task<ICoreDataObject> SelectSingleDataObject(ObjectType objectType, IFormViewModel sourceForm, string selectorTitle, ContextItemQueryDefinition query = null);
        /// <summary>
        /// Used within an edit, where the possible data object types are limited via the context item with data object (Possibilities-Context-Item)
        /// </summary>
        Task<ICoreDataObject> SelectSingleDataObject(IMassDataContextItemWithObjectType possibleOptions, IFormViewModel sourceForm, string selectorTitle);
    }
}
