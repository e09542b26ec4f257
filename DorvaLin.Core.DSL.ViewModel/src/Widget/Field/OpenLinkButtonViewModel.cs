/*
 * Provides a button that opens a link stored in a field of a data object. ApplyContext picks the
 * data object from the primary context item, or from a named item when the definition's reference
 * gives a context item name. When tapped, the command reads the referenced field as a URL and
 * passes any non-empty result to the system services.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class OpenLinkButtonViewModel : FieldViewModel<string>
    {
         #region members

        private readonly ISystemServices _systemServices;
        /// <summary>
        /// Null until ApplyContext finds a context item, and stays null if the lookup fails.
        /// </summary>
        private ICoreDataObject _dataObject;

        #endregion

        #region constructors

        public OpenLinkButtonViewModel(
            ISystemServices systemServices,
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base (mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _systemServices = systemServices;
        }

        #endregion

        #region interface

        #region FieldWidgetViewModel

        /// <summary>
        /// Null when no data object is bound; otherwise the referenced field's value read as a
        /// string.
        /// </summary>
        public string Ref => _dataObject?[Definition.Ref.Name].GetValue<string>();

        /// <summary>
        /// Null when the definition is not an OpenLinkButtonDefinition.
        /// </summary>
        private OpenLinkButtonDefinition WidgetDefinition => Definition as OpenLinkButtonDefinition;

        public string Caption => (string)Definition.Caption;

        public virtual ICommand OpenLinkCommand => new SimpleCommand(OpenLink);

        /// <summary>
        /// Reported as never empty, whatever the referenced field holds.
        /// </summary>
        protected override bool ValueIsEmpty => false;

        #endregion

        #region IViewModel

        public override Task ApplyContext(IContext context)
        {
            // INFO: FieldWidgetViewModel is using DataObjectContextItem with multi context. due to this, it's needed to check if
            // there is reference name in widget definition, then use proper getter method.
            DataObjectContextItem contextItem;
            // A missing or empty context item name falls back to the primary item. The Try results
            // are not checked, and the null-conditional below covers an item left null.
            if (string.IsNullOrEmpty(WidgetDefinition.Ref?.ContextItemName))
            {
                context.TryGetPrimary(out contextItem);
            }
            else
            {
                context.TryGet(WidgetDefinition.Ref.ContextItemName, out contextItem);
            }

            _dataObject = contextItem?.DataObject;

            // All work here is synchronous, so an already completed task is returned.
            return Task.FromResult(true);
        }

        #endregion

        #endregion

        #region additional

        private void OpenLink()
        {
            var url = GetUrl();
            // A null or empty URL, which includes having no bound object or no reference name,
            // means nothing is opened.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            _systemServices.OpenUrl(url);
        }

        protected string GetUrl()
        {
            if (_dataObject == null)
            {
                return null;
            }

            // A missing reference or an empty name yields null instead of a field lookup.
            var refFieldName = WidgetDefinition.Ref?.Name;
            if (!string.IsNullOrEmpty(refFieldName))
            {
                return _dataObject[refFieldName].GetValue<string>();
            }

            return null;
        }

        #endregion
    }
}
