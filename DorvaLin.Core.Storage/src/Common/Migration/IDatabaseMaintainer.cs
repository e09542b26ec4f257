/*
 * Declares maintaining and resetting a database through an IDatabaseConnection that the caller
 * supplies.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Databases;

namespace DorvaLin.Core.Storage.Common.Migration
{
    public interface IDatabaseMaintainer
    {
        Task MaintainAsync(IDatabaseConnection connection);
        Task ResetAsync(IDatabaseConnection connection);
    }
}
