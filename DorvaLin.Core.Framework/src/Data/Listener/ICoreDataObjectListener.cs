/*
 * Callbacks on an object's lifecycle: creation, setting its data object, setting a dependent
 * object's parent, write-access queries answered with a bool, and an awaitable step before saving.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Listener
{
    public interface ICoreDataObjectListener
    {
        void OnCreate(ICoreDataObject coreDataObject);
        void OnDataObjectSet(ICoreDataObject coreDataObject);
        void OnParentSet(IDependentCoreDataObject dependentCoreDataObject);
        bool OnWritableQueried(ICoreDataObject coreDataObject);
        Task OnBeforeSave(ICoreDataObject coreDataObject);
    }
}
