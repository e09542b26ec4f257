/*
 * A selectable appointment entry built from a data object: mandatory appointments start checked
 * and cannot be toggled, and the entry tracks whether its checked state differs from the state it
 * was created with.
 */
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Events
{
  public class RegisteredAppointmentsSelectorItemViewModel : IRegisteredAppointmentsSelectorNodeViewModel
  {
    private readonly ICoreDataObject _appointmentCoreDataObject;
    private readonly bool            _initialCheckedState;

    public virtual bool Enabled => !Mandatory;

    public bool Checked { get; set; }

    /// <summary>
    /// Compared with the passed initial state, not with the value Checked first took.
    /// </summary>
    public virtual bool CheckedStateChanged => Checked != _initialCheckedState;

    public string Title { get; }

    public GUID AppointmentGuid { get; }

    public bool Mandatory { get; }

    public RegisteredAppointmentsSelectorItemViewModel(ICoreDataObject appointmentCoreDataObject, bool initialCheckedState)
    {
      _appointmentCoreDataObject = appointmentCoreDataObject;
      _initialCheckedState = initialCheckedState;

      // A missing or null mandatory value counts as not mandatory.
      Mandatory = _appointmentCoreDataObject[FieldNames.Appointment.Mandatory].GetValue<bool?>() ?? false;
      Checked = Mandatory || initialCheckedState;
      AppointmentGuid = _appointmentCoreDataObject.GGUID;
      Title = FormatAppointmentDescription();
    }

    /// <summary>
    /// Example: keyword "Talk", location "Room 1", description "Intro" gives "Talk, Room 1
    /// (Intro)". Without a location it gives "Talk, (Intro)", because the leading space is added
    /// only with a location.
    /// </summary>
    private string FormatAppointmentDescription()
    {
      var keyword = _appointmentCoreDataObject[FieldNames.Keyword].GetValue<string>() ?? string.Empty;
      var location = _appointmentCoreDataObject[FieldNames.Appointment.Location].GetValue<string>();
      var description = _appointmentCoreDataObject[FieldNames.DefaultDescription].GetValue<string>() ?? string.Empty;
      location = location == null
                   ? string.Empty
                   : $" {location}";
      return $"{keyword},{location} ({description})";
    }

    /// <summary>
    /// Disabled items ignore taps; the base rule disables only mandatory items.
    /// </summary>
    public virtual void OnTapped()
    {
      if (!Enabled) return;
      
      Checked = !Checked;
    }
  }
}
