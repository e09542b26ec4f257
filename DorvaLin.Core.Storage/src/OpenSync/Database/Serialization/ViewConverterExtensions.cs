using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database.Serialization
{
    internal static class ViewConverterExtensions
    {
        public static OpenSyncView ToOpenSyncView(this IViewObject viewObject)
        {
            return new OpenSyncView(viewObject);
        }

        public static SyncViewObjectChange ToSyncViewObjectChange(this OpenSyncView view)
        {
            return new SyncViewObjectChange(EntityJsonConverter.Deserialize<SyncChangeDelta>(view.ChangeDelta));
        }

        public static ViewObject ToViewObject(this OpenSyncView openSyncView)
        {
            return EntityJsonConverter.Deserialize<ViewObject>(openSyncView.Content);
        }

        /// <summary>
        /// The delta holds only identity and favorite state, not field values.
        /// </summary>
        public static SyncChangeDelta ToChangeDelta(this IViewObject viewObject)
        {
            return new SyncChangeDelta
            {
                Guid = (GUID)viewObject.GGUID,
                ObjectTypeName = viewObject.ObjectTypeName,
                IsFavorite = viewObject.IsFavorite
            };
        }
    }
}
