using System.Collections.Generic;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.Data.Initializer
{
    /// <summary>
    /// A Collection of Initializers for initialization of a new data object.
    /// </summary>
    public class DataObjectInitializerCollection : IDataObjectInitializerCollection
    {
        /// <summary>
        /// The initializers of this collection in the order they were added.
        /// </summary>
        internal readonly List<IDataObjectInitializer> Initializers = new List<IDataObjectInitializer>();

        /// <summary>
        /// Adds an initializer to this collection, if the initializer is not null.
        /// </summary>
        /// <param name="initializer"></param>
        public void AddInitializer(IDataObjectInitializer initializer)
        {
            // Null initializers are dropped here, so the loop in InitializeDataObjectAsync never
            // has to check for null entries.
            if (initializer != null)
            {
                Initializers.Add(initializer);
            }
        }

        /// <summary>
        /// Asynchronously runs all initializers of this collection on the given core data object within one batch change
        /// and finalizes the pending changes of the core data object afterwards.
        /// </summary>
        /// <param name="coreDataObject"></param>
        /// <param name="initializationParameters"></param>
        /// <returns></returns>
        public async Task InitializeDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
        {
            // All initializers run inside a single batch change, one after another, each awaited
            // before the next starts, so a later initializer sees what earlier ones set.
            await coreDataObject.BatchChangeAsync(async () =>
            {
                foreach (var initializer in Initializers)
                {
                    await initializer.InitializeDataObjectAsync(coreDataObject, initializationParameters);
                }
            });
            // Finalizing comes only after the batch has completed, so every initializer's changes
            // are in place first. With no initializers, an empty batch still runs and pending
            // changes are still finalized.
            await coreDataObject.FinalizePendingChangesAsync();
        }
    }
}
