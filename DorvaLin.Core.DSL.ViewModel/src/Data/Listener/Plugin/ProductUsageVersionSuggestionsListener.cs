/*
 * Fills the suggestion list of a product usage's version field with the versions the backend holds
 * for the product chosen in its product field. When a data object is set, the two fields are
 * cached, a handler is hooked to product changes, and a first load is queued. Every later
 * non-batched product change queues another load. Each load runs through the cross dispatcher
 * without being awaited, so the caller does not wait on the backend.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ITDPRODUSAGE", Backend = (XrmBackend)0, EditingOnly = true)]
    public class ProductUsageVersionSuggestionsListener : CoreDataObjectListenerBase
    {
        private readonly IBackend _backend;

        private readonly ICrossDispatcher _crossDispatcher;

        /// <summary>
        /// Both fields are assigned in OnDataObjectSet before any load is queued, and
        /// SetPossibleValues assumes they already are.
        /// </summary>
        private ICoreField _productVersionField;

        private ICoreField _productGuidField;

        public ProductUsageVersionSuggestionsListener(IBackend backend, ICrossDispatcher crossDispatcher)
        {
            _backend = backend;
            _crossDispatcher = crossDispatcher;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            base.OnDataObjectSet(coreDataObject);
            _productVersionField = coreDataObject[FieldNames.ProductVersion.Version];
            _productGuidField = coreDataObject[FieldNames.ProductVersion.ProductGuid];
            RegisterToProductFieldChanges();
            _crossDispatcher.ExecuteAndForget(SetPossibleValues);
        }

        private void OnProductChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // The cast assumes every ValueChanged raised by the product field carries
            // CoreDataObjectFieldValuesChangedEventArgs. Batched changes queue no reload.
            if (!((CoreDataObjectFieldValuesChangedEventArgs)eventArgs).Batched)
            {
                _crossDispatcher.ExecuteAndForget(SetPossibleValues);
            }
        }

        private async Task SetPossibleValues()
        {
            string productGuid = _productGuidField.GetValue<string>();
            // With no product, the version is blanked and its suggestions are reset to an empty
            // list, so no versions from an earlier product remain.
            if (string.IsNullOrEmpty(productGuid))
            {
                _productVersionField.SetValue("");
                _productVersionField.MutableDefinition.PossibleValues = new PossibleValues();
            }
            else
            {
                try
                {
                    // If this call throws NoConnectionException, the catch below leaves the
                    // previous suggestions in place and makes the version field read-only.
                    DataObjectList productVersions = await _backend.GetProductVersions((GUID)productGuid, default(System.Nullable<System.Threading.CancellationToken>));
                    PossibleValues possibleValues = new PossibleValues();
                    foreach (IDataObject productVersion in productVersions.Objects)
                    {
                        string version = ((IXrmObject)productVersion).GetField<string>(FieldNames.ProductVersion.Version);
                        // Only the version string is filled in, and the other three PossibleValue
                        // arguments stay null.
                        possibleValues.Add(new PossibleValue((object)version, (object)null, (string)null, (object)null));
                    }
                    _productVersionField.MutableDefinition.PossibleValues = possibleValues;
                    _productVersionField.TriggerInputStateChanged();
                }
                catch (NoConnectionException)
                { _productVersionField.InputState = FieldInputState.ReadOnly; }
            }
        }

        private void RegisterToProductFieldChanges()
        {
            _productGuidField.ValueChanged += new ValueChangedEventHandler(OnProductChanged);
        }
    }
}
