/*
 * Lets the user pick a photo or a file. ChoosePhoto takes a caption and any number of allowed
 * FilePickMode values.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public interface ICrossFilePicker
    {
        Task<FilePickerResult> ChooseSinglePhoto(string caption);

        Task<FilePickerResult> ChoosePhoto(string caption, params FilePickMode[] allowedModes);

        Task<FilePickerResult> ChooseFile();
    }
}
