/*
 * Collection-level initializer with the same asynchronous signature as a single
 * IDataObjectInitializer.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Initializer {
    public interface IDataObjectInitializerCollection {
        Task InitializeDataObjectAsync( ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters );
    }
}
