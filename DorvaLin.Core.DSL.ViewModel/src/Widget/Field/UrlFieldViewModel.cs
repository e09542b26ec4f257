/*
 * Treats a string field's value as a hyperlink. The field always reports itself as tappable, and
 * tapping runs a command that hands the current string value to the injected system services to
 * open it. The command's work finishes synchronously: it opens the URL, then returns an already
 * completed task.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    [UseAssociatedViewForAllSubclassesOf(typeof(IFieldWithHyperlinkValueViewModel))]
    public class UrlFieldViewModel : StringFieldViewModel, IFieldWithHyperlinkValueViewModel
    {
        private readonly ISystemServices _systemServices;

        public bool Tappable
        {
            get { return true; }
        }

        public IAsyncCommand TapCommand
        {
            get
            {
                // Each read of TapCommand builds a new command object; the command reads Value
                // only when it runs, not when it is created.
                return new AsyncCommand(() =>
                {
                    OpenUrl();

                    return Task.CompletedTask;
                });
            }
        }

        public UrlFieldViewModel(ISystemServices systemServices, IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _systemServices = systemServices;
        }

        public void OpenUrl()
        {
            // The raw field value goes through as it is; no format check happens here.
            _systemServices.OpenUrl(Value);
        }
    }
}
