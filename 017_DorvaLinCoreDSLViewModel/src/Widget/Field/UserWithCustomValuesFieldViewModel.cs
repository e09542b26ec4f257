using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.Backend.Services.Permission;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// Adds no behaviour of its own; it exists as a separate type that passes every dependency
    /// straight to UserFieldViewModel.
    /// </summary>
    public class UserWithCustomValuesFieldViewModel : UserFieldViewModel
    {
        public UserWithCustomValuesFieldViewModel(IFormViewModelFactory formViewModelFactory,
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager, 
            IBackendPermissionHandler backendPermissionHandler,
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory) 
            : base(formViewModelFactory, popupViewModelFactory, windowManager, backendPermissionHandler, mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
        }
    }
}
