/*
 * Shared saving handler contract: whether progress is shown and with which caption, whether saving
 * can be canceled, and an async check of whether this handler applies to an object.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Saver.Handler
{
    public interface IDataObjectSavingHandler
    {
        bool VisualizeSavingProgress { get; }
        string ProgressCaption { get; }

        bool Cancelable { get; }

        Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject);
    }
}
