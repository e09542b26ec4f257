/*
 * Receives a refreshed data object, or the type name and GUID of an object that is no longer
 * available.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Loader
{
    public interface IDataLoadingRefreshListener
    {
        void OnDataObjectRefreshed(IDataObject refreshedDataObject);
        void OnDataObjectNoLongerAvailable(ObjectTypeName objectTypeName, GUID gguid);
    }
}
