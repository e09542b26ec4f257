/*
 * Picks one or several photos or takes a photo, with checks for whether picking and taking are
 * possible and a settable in-use flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.MediaPicking
{
    public interface IMediaPicker
    {
        bool InUse { get; set; }

        bool CanPickPhoto { get; }

        Task<bool> CanTakePhotoAsync();

        Task<IMediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<IEnumerable<IMediaFile>> PickPhotosAsync(PickMediaOptions options = null);

        Task<IMediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}
