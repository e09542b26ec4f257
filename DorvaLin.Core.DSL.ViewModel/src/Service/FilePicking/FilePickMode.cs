/*
 * Lists the sources and modes a file or photo pick may use.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.FilePicking
{
    public enum FilePickMode
    {
        All,

        PhotoFromCamera,

        PhotoFromCameraMultiple,

        PhotoFromGallerySingleOnly,

        PhotoFromGallery,

        FilePicker
    }

}
