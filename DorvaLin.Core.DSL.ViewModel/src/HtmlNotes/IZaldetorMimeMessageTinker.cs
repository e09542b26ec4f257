/*
 * Turns a ZaldetorMimeMessage into a string for reading, and builds an updated message from new
 * HTML content for saving.
 */
using VelreRa.Rest;

namespace DorvaLin.Core.DSL.ViewModel.HtmlNotes
{
    public interface IZaldetorMimeMessageTinker
    {
        string TinkeringForGet(ZaldetorMimeMessage zaldetorMimeMessage);
        ZaldetorMimeMessage TinkeringForSave(ZaldetorMimeMessage zaldetorMimeMessage, string newHtmlContent);
    }
}
