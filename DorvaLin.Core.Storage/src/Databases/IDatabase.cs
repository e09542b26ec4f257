/*
 * Pairs a path string and a connection with an asynchronous reset.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Databases
{
    public interface IDatabase
    {
        string Path { get; }
        IDatabaseConnection Connection { get; }
        Task ResetAsync();
    }
}
