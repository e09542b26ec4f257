/*
 * Opens the survey shown in a SurveyHtmlFrameViewModel through ISystemServices.OpenUrl, closing
 * the form first. The command is enabled only while that widget has a non-empty SurveyUrl.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [Framework.Command.HandlerForCommand("dorvalin.questionaire.open_in_external")]
    public class SurveyOpenExternalCommandHandler : CommandHandler
    {
        private readonly ISystemServices _systemServices;

        public SurveyOpenExternalCommandHandler(ISystemServices systemServices)
        {
        	_systemServices = systemServices;
        }

        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            var url = GetUrl(sourceForm);
            return base.IsExecutable(sourceForm, sourceWidget) && !string.IsNullOrEmpty(url);
        }
        
        /// <summary>
        /// The URL is read again after DismissAsync completes and checked once more. If it is empty
        /// at that point, OpenUrl is not called.
        /// </summary>
        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
		    await sourceForm.DismissAsync();
		    
		    var url = GetUrl(sourceForm);
    		if (!string.IsNullOrEmpty(url))
    		{
    		    _systemServices.OpenUrl(url);
    		}
        }

	    private string GetUrl(IFormViewModel sourceForm)
	    {
		    // Any other root widget, or a null form, gives null.
		    return (sourceForm?.RootWidget as SurveyHtmlFrameViewModel)?.SurveyUrl;
	    }
    }
}
