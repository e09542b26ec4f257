/*
 * Declares two asynchronous ways to let a source form pick one core data object, either by object
 * type with optional query or from a searchable context item.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Data.Selector
{
    public interface ICoreDataObjectSelector
    {
        /// <summary>
        /// The query and initial search term may be omitted.
        /// </summary>
        Task<ICoreDataObject> SelectAsync(
            IFormViewModel sourceForm,
            ObjectType objectType,
            string title,
            bool showRecentlyUsed,
            Query query = null,
            string initialSearchTerm = "");

        Task<ICoreDataObject> SelectAsync(
            IFormViewModel sourceForm,
            IMassDataContextItemWithSearch contextItem,
            string title,
            string initialSearchTerm = "");
    }
}
