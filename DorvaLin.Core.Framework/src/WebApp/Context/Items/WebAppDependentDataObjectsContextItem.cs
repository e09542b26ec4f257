/*
 * Exposes a context item's dependent data objects to web app interop: object type name,
 * editability, metadata and loading. GetMetadataAsync and LoadAsync both resolve the object type
 * definition through TryGetObjectTypeDefinition. When no definition is available they return the
 * interop undefined value. LoadAsync awaits the context item's load and wraps the loaded objects,
 * requested field names and summary flag, together with the formatter and data factory, in a
 * WebAppMassDataResponse.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.Interop.Events;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Context.Items
{
    public class WebAppDependentDataObjectsContextItem : WebAppContextItem<IDependentDataObjectsContextItem>
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWebAppDataFactory _webAppDataFactory;
        private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;

        public override WebAppContextItemType Type => WebAppContextItemType.DependentDataObjects;

        /// <summary>
        /// Valid as soon as an object type is set, even if the repository has no definition for it.
        /// </summary>
        public override bool Valid => ContextItem.ObjectType != null;

        [WebAppInteropObjectProperty("objectTypeName")]
        public string ObjectTypeName => (string)ContextItem.ObjectType?.Name;

        [WebAppInteropObjectProperty("itemsEditable")]
        public bool ItemsEditable => ContextItem.DependentDataObjectsEditable;

        internal WebAppDependentDataObjectsContextItem(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IWebAppDataFactory webAppDataFactory,
            IWebAppInteropEventFactory webAppInteropEventFactory,
            IWebAppFieldValueFormatter webAppFieldValueFormatter,
            string name,
            IDependentDataObjectsContextItem contextItem) : base(webAppInteropEventFactory, name, contextItem)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _webAppDataFactory = webAppDataFactory;
            _webAppFieldValueFormatter = webAppFieldValueFormatter;
        }

        #region Web App Accessors

        [WebAppInteropObjectMethod("getMetadata")]
        public Task<object> GetMetadataAsync()
        {
            if (!TryGetObjectTypeDefinition(out IObjectTypeDefinition objectTypeDefinition))
            {
                return Task.FromResult((object)WebAppInteropValues.Undefined);
            }

            return Task.FromResult((object)_webAppDataFactory.CreateObjectTypeMetaData(objectTypeDefinition));
        }

        [WebAppInteropObjectMethod("load")]
        public async Task<object> LoadAsync(FieldName[] fieldNames, bool includeSummary = false)
        {
            if (!TryGetObjectTypeDefinition(out IObjectTypeDefinition objectTypeDefinition))
            {
                // Checked before loading, so no dependent objects are loaded when the definition
                // is missing.
                return WebAppInteropValues.Undefined;
            }

            var loadedDataObjects = await ContextItem.LoadDependentDataObjectsAsync();
            return new WebAppMassDataResponse(_webAppFieldValueFormatter, _webAppDataFactory, loadedDataObjects, objectTypeDefinition, fieldNames, includeSummary);
        }

        private bool TryGetObjectTypeDefinition(out IObjectTypeDefinition objectTypeDefinition)
        {
            // The out parameter needs a value even when the short-circuit skips the repository
            // call for a null object type.
            objectTypeDefinition = null;
            return ContextItem.ObjectType != null && _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ContextItem.ObjectType, out objectTypeDefinition);
        }

        #endregion
    }
}
