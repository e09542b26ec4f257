/*
 * Declares a user field view model variant that brings in no dependencies of its own, so any
 * change to what it needs at construction has to start in UserFieldViewModel's constructor.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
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
        /// <summary>
        /// Each of the six parameters goes to the base constructor unchanged and nothing is stored
        /// here, so an instance holds only the state that UserFieldViewModel keeps.
        /// </summary>
        public UserWithCustomValuesFieldViewModel(IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            IAppConstructFactory appConstructFactory,
            ICustomPopupFactory customPopupFactory) 
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory, appConstructFactory, customPopupFactory)
        {
        }
    }
}
