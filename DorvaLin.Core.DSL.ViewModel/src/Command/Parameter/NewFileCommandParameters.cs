/*
 * New-record parameters that carry a file picker result and a pick mode as separate settable
 * properties.
 */
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
	public sealed class NewFileCommandParameters : NewCommandParameters
	{
        public FilePickerResult FilePickerResult { get; set; }
        public FilePickMode FilePickMode { get; set; }
    }
}
