/*
 * Composes the appointment cockpit section from child widgets created through the injected
 * factory, each with the owner form and its own definition. After base initialization it always
 * adds a widget for the main appointment definition. It adds an address widget only when the
 * secondary definitions hold an ADDRESS entry.
 */
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Cockpit;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
	public class AppointmentAndAttachedPartsCockpitSectionWidgetViewModel : CompositeWidgetViewModel
	{
		private readonly IWidgetViewModelFactory _widgetViewModelFactory;	

		public AppointmentAndAttachedPartsCockpitSectionWidgetViewModel(IWidgetViewModelFactory widgetViewModelFactory)
		{
			_widgetViewModelFactory = widgetViewModelFactory;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Definition must be an AppointmentCockpitSectionDefinition, because the result of
			// this cast is used below without a null check.
			var appointmentDef = Definition as AppointmentCockpitSectionDefinition;

			// Add widget for appointments
			AddChildWidget(_widgetViewModelFactory.CreateWidgetViewModel(appointmentDef.MainDefinition, OwnerForm), appointmentDef.MainDefinition, OwnerForm);

			// Add widget for addresses
			if (appointmentDef.SecondaryDefinitions.ContainsKey((ObjectTypeName)"ADDRESS"))
				AddChildWidget(_widgetViewModelFactory.CreateWidgetViewModel(appointmentDef.SecondaryDefinitions[(ObjectTypeName)"ADDRESS"], OwnerForm), appointmentDef.SecondaryDefinitions[(ObjectTypeName)"ADDRESS"], OwnerForm);
		}
	}
}
