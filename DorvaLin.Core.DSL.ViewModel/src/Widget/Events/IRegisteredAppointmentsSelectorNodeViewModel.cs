/*
 * A selectable node with a title, enabled and checked state, reacting to taps.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Events
{
    public interface IRegisteredAppointmentsSelectorNodeViewModel
    {
        bool Enabled { get; }
        bool Checked { get; }
        string Title { get; }
        
        void OnTapped();
    }
}
