/*
 * Popup content that holds a form container, whose form can be replaced asynchronously by another
 * view model.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Layout.Popup
{
    public interface IFormPopupContent : IPopupContent
    {

        IFormContainer Container { get; }

        Task ReplaceFormAsync(IFormViewModel formViewModel);

    }
}
