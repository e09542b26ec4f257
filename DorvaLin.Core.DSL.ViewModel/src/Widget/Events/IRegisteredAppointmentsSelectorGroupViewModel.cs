/*
 * A selector group node that is told when one of its children gets selected.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Events
{
    public interface IRegisteredAppointmentsSelectorGroupViewModel : IRegisteredAppointmentsSelectorNodeViewModel
    {
        void OnChildSelected(IRegisteredAppointmentsSelectorNodeViewModel selectedItem);
    }
}
