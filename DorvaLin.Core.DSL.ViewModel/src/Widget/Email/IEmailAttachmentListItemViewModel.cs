/*
 * An email attachment list entry with a settable id and file name.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Email
{
    public interface IEmailAttachmentListItemViewModel
    {
        string Id { get; set; }
        
        string FileName { get; set; }
    }
}
