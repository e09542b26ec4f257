/*
 * Sources a file pick may use: camera, gallery, file picker or external, with single and multiple
 * variants.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public enum FilePickMode
    {
        All,
        PhotoFromCamera,
        PhotoFromCameraMultiple,
        PhotoFromGallerySingleOnly,
        PhotoFromGallery,
        FilePicker,
        External
    }
}
