using System.Threading.Tasks;
using VelreRa.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
   /// <summary>
   /// Sets the stream provider of a data object.
   /// </summary>
   public class StreamInitializer : IDataObjectInitializer
   {
      /// <summary>
      /// Initializes the data object async.
      /// </summary>
      /// <param name="coreDataObject">The core data object.</param>
      /// <param name="initializationParameters">The initialization parameters.</param>
      /// <returns>The task.</returns>
      public Task InitializeDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
      {
         // The parameters may be null here; without a stream provider the object is left
         // unchanged.
         IStreamProvider streamProvider = initializationParameters?.StreamProvider;
         if(streamProvider != null)
         {
            // Only SavingDataObject instances can hold a stream provider; for other wrapped
            // objects the provider is dropped.
            if(coreDataObject.WrappedDataObject is SavingDataObject savingxrmObject)
            {
               savingxrmObject.StreamProvider = streamProvider;
            }
         }

         return Task.CompletedTask;
      }
   }
}
