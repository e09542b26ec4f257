/*
 * An appointment item inside a selector group: it can be tapped only while its parent group is
 * checked, and a tap hands selection to the parent so that only this child stays checked.
 */
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Events
{
  public class RegisteredAppointmentsSelectorGroupItemViewModel : RegisteredAppointmentsSelectorItemViewModel
  {
    public IRegisteredAppointmentsSelectorGroupViewModel Parent { get; set; }
    public override bool Enabled => Parent?.Checked ?? false;

    public RegisteredAppointmentsSelectorGroupItemViewModel(ICoreDataObject appointmentCoreDataObject, bool initialCheckedState) : base(appointmentCoreDataObject, initialCheckedState)
    {
      // Resets Checked to the passed state and so undoes the base constructor's forcing of
      // mandatory items to checked.
      Checked = initialCheckedState;
    }

    public override void OnTapped()
    {
      if (!Enabled) return;
      
      Parent?.OnChildSelected(this);
    }
  }
}
