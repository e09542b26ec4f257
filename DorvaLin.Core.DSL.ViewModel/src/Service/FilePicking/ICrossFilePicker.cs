/*
 * Lets the user pick a single photo, a photo limited to the given pick modes, or any file.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.FilePicking
{
    public interface ICrossFilePicker
    {
        Task<FilePickerResult> ChooseSinglePhoto(string caption);

        Task<FilePickerResult> ChoosePhoto(string caption, params FilePickMode[] allowedModes);

        Task<FilePickerResult> ChooseFile();
    }
}
