/*
 * A custom popup that is shown either plainly or modally. The modal path yields a ModalFormResult
 * when awaited.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Layout.Popup.Custom
{
    public interface ICustomPopup
    {

        void Show();

        Task<ModalFormResult> ShowModalAsync();

        void Close();

    }
}
