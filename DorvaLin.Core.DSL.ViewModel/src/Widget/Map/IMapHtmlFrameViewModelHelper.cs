/*
 * Declares async helper actions for a map frame: opening a contact detail or directions by GUID,
 * and displaying a list for a cluster category within an owner form.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    public interface IMapHtmlFrameViewModelHelper
    {
        Task HandleContactDetailOpening(GUID guid, IFormViewModel ownerForm);

        Task HandleDisplayList(string sessionId, string geoTitleId, string clusterCategory, IFormViewModel ownerForm, string orderBy);

        Task HandleDirectionsOpeningAsync(GUID guid);
    }
}
