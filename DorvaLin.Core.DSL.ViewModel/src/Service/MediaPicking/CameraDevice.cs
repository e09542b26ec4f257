/*
 * Selects the rear or front camera for taking a photo.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.MediaPicking
{
    public enum CameraDevice
    {
        Rear,
        Front
    }
}
