/*
 * Declares a single asynchronous reset, inherited by IDataObjectDatabaseHandler and
 * ISalesListDatabaseHandler.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
    public interface IDatabaseHandler
    {
        Task ResetDatabase();
    }
}
