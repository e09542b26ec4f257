/*
 * Saves the survey of a form whose root widget is a SurveyHtmlFrameViewModel.
 */
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity.Query;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [Framework.Command.HandlerForCommand("dorvalin.questionaire.save")]
    public class SurveySaveCommandHandler : CommandHandler
    {
		/// <summary>
		/// Other root widgets are ignored. The task from SaveSurvey is not awaited, so Execute
		/// returns before saving finishes.
		/// </summary>
		protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            (sourceForm.RootWidget as SurveyHtmlFrameViewModel)?.SaveSurvey().Forget();
        }
    }
}
