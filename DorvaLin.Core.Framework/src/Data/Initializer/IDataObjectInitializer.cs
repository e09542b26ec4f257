/*
 * Initializes one core data object asynchronously from a set of initialization parameters.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Initializer {
    public interface IDataObjectInitializer {
        Task InitializeDataObjectAsync( ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters );
    }
}
