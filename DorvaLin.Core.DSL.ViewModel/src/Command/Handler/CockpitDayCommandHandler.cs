/*
 * Two handlers move the cockpit to the next or the previous day. Each forwards to the matching
 * command on the cockpit view model at the root of the source form and passes settings on to the
 * shared base. When there is no form, or its root widget is not a cockpit, nothing happens.
 */
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[HandlerForCommand("smartdesign.cockpit.mobile.next_day")]
	public class CockpitNextDayCommandHandler : CockpitDayCommandHandlerBase
	{
		public CockpitNextDayCommandHandler(ISettings settings) : base(settings)
		{
		}

		public override bool AllowRepeatedExecution => true;

		/// <summary>
		/// The null-conditional calls skip the step silently when there is no form or the root is
		/// not a CockpitViewModel.
		/// </summary>
		protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
		{
			(sourceForm?.RootWidget as CockpitViewModel)?.NextDayCommand.Execute(null);
		}
	}

	[HandlerForCommand("smartdesign.cockpit.mobile.previous_day")]
	public class CockpitPreviousDayCommandHandler : CockpitDayCommandHandlerBase
	{
		public CockpitPreviousDayCommandHandler(ISettings settings) : base(settings)
		{
		}

		public override bool AllowRepeatedExecution => true;

		protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
		{
			(sourceForm?.RootWidget as CockpitViewModel)?.PreviousDayCommand.Execute(null);
		}
	}
}
