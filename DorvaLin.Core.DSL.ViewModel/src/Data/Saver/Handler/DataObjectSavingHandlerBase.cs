/*
 * Supplies defaults for saving handlers, so subclasses only have to decide which objects they
 * handle: no visible progress, an empty caption and no cancellation.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler
{
    public abstract class DataObjectSavingHandlerBase : IDataObjectSavingHandler
    {
        public abstract Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject);

        public virtual bool VisualizeSavingProgress => false;

        public virtual string ProgressCaption => string.Empty;

        public virtual bool Cancelable => false;
    }
}
