/*
 * Keeps the suggestions of a ticket's version field in step with its product while the task is
 * being edited. When a ticket is set, the listener caches its product GUID, version and version
 * GUID fields in instance state, loads suggestions for the current product right away, and reloads
 * them whenever the product GUID really changes, clearing the old version first. Suggestions come
 * from the backend's product versions, with a suffix marking unsupported ones, and any failure
 * yields an empty list.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using VelreRa.Extensions;
    using Core.Base.Resource.Strings;
    using Framework.Data;
    using Framework.Data.Listener;
    using LorleRix.Backend;
    using LorleRix.Backend.Server;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

    [CoreDataObjectListener("TASK", EditingOnly = true)]
    public class TaskTicketProductVersionSuggestionsListener : CoreDataObjectListenerBase
    {
        private readonly IBackend _backend;
        /// <summary>
        /// Assigned in OnDataObjectSet and read by the handlers, so an instance works on the last
        /// ticket object it was given.
        /// </summary>
        private ICoreField _productGuidField;
        private ICoreField _productVersion;
        private ICoreField _productVersionGuid;

        public TaskTicketProductVersionSuggestionsListener(IBackend backend)
        {
            this._backend = backend;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            bool isTicket = coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>().GetValueOrDefault();
            if (!isTicket)
            {
                return;
            }

            this._productGuidField = coreDataObject[FieldNames.Task.ProductGuid];
            this._productVersion = coreDataObject[FieldNames.Task.Version];
            this._productVersionGuid = coreDataObject[FieldNames.Task.VersionGuid];

            this._productGuidField.ValueChanged += this.OnProductGuidChanged;

            // The first load is fire-and-forget; errors inside the fetch turn into an empty list
            // rather than surfacing here.
            this.UpdateProductVersionSuggestionsAsync(this._productGuidField.GetValue<GUID>()).Forget();
        }

        private void OnProductGuidChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            var productGuid = this._productGuidField.GetValue<GUID>();
            // Without an old value, as on a first assignment, the change always counts.
            if (eventArgs.HasOldValue
                && eventArgs.GetOldValue<GUID>() == productGuid)
            {
                // product has not actually changed
                return;
            }

            // Clearing before the reload keeps a version of the previous product from staying
            // selected.
            this._productVersion.SetValue((string)null);
            this._productVersionGuid.SetValue((GUID)null);

            // The new GUID is captured here, so the deferred load uses the value that raised this
            // event.
            eventArgs.ExecuteDeferral(async () => await this.UpdateProductVersionSuggestionsAsync(productGuid));
        }

        async Task UpdateProductVersionSuggestionsAsync(GUID productGuid)
        {
            var possibleValues = await this.GetProductVersionSuggestionsAsync(productGuid);

            this._productVersion.MutableDefinition.PossibleValues = possibleValues;
            // Notifies the field's input state so the replaced suggestion list takes effect.
            this._productVersion.TriggerInputStateChanged();
        }

        async Task<PossibleValues> GetProductVersionSuggestionsAsync(GUID productGuid)
        {
            // Any exception, from the backend call or from building the values, is swallowed and
            // falls through to an empty list.
            try
            {
                if (productGuid == null)
                {
                    return PossibleValues.Empty;
                }

                var versionsList = await this._backend.GetProductVersions(productGuid);
                return new PossibleValues(
                            versionsList.Objects.Select(
                                this.CreatePossibleValue));
            }
            catch
            {
            }

            return PossibleValues.Empty;
        }

        IPossibleValue CreatePossibleValue(
            IDataObject productVersion)
        {
            var productVersionText = productVersion.GetField<string>(FieldNames.ProductVersion.Version);

            // A null NotSupported counts as supported; e.g. version "2.1" flagged unsupported
            // becomes "2.1 (" plus the suffix string plus ")".
            if (productVersion.GetField<bool?>(FieldNames.ProductVersion.NotSupported).GetValueOrDefault())
            {
                productVersionText += " (" + Strings.TicketProductVersionNotEntitledForSupportVersionSuffix + ")";
            }

            return new PossibleValue(productVersionText);
        }
    }
}
