/*
 * For edited TASK objects whose Ticket flag is true, this listener copies the product of a newly
 * linked product usage onto the task, along with version text and version GUID. OnDataObjectSet
 * subscribes to changes of the task's product usage link. Each addition then starts
 * SetProductInformationAsync, which resolves the linked usage and then that usage's product. If
 * the usage has no product, the task's product link is removed instead. The version text comes
 * from the product version record found through the backend when there is one, and otherwise from
 * the usage itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using FieldNamesTask = LorleRix.DomainEntity.FieldNames.Task;
using FieldNamesProductUsage = LorleRix.DomainEntity.FieldNames.ProductUsage;
using FieldNamesProductVersion = LorleRix.DomainEntity.FieldNames.ProductVersion;
using ComparisonFilterGuidComparison = LorleRix.DomainEntity.Query.ComparisonFilter.GuidComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK", EditingOnly = true)]
    public class TaskTicketProductUsageToProductListener : CoreDataObjectListenerBase
    {
        private static readonly ILogger Logger = LogManager.Get<TaskTicketProductUsageToServiceAgreementListener>();

        /// <summary>
        /// Used only to query product version records by GUID.
        /// </summary>
        private readonly IBackend _backend;

        public TaskTicketProductUsageToProductListener(IBackend backend)
        {
            _backend = backend;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            // A null Ticket value counts as false, so only tasks explicitly marked as tickets get
            // the link handler.
            if (!coreDataObject[FieldNamesTask.Ticket].GetValue<bool?>().GetValueOrDefault())
            {
                return;
            }

            var productUsageLink = coreDataObject[FieldNamesTask.ProductUseLink].GetValue<ILinkValue>();
            // Without a product usage link value no handler is attached, and this listener does
            // nothing further for the object.
            if (productUsageLink != null)
            {
                productUsageLink.Changed += OnProductUsageLinkChanged;
            }
        }

        private void OnProductUsageLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Removals and other change kinds are ignored, so unlinking a usage leaves the task's
            // product and version fields as they are.
            if (eventArgs.Change != CoreLinkChange.Added)
            {
                return;
            }

            // The async update is handed to the event args' deferral rather than awaited inside
            // the handler.
            eventArgs.ExecuteDeferral(() => SetProductInformationAsync(coreDataObject));
        }

        private async Task SetProductInformationAsync(ICoreDataObject ticketCoreDataObject)
        {
            var linkedProductUsageCoreDataObject = await GetLinkedProductUsageCoreDataObjectAsync(ticketCoreDataObject);
            if (linkedProductUsageCoreDataObject == null)
            {
                return;
            }

            var productCoreDataObject = await GetProductCoreDataObjectLinkedToProductUsageAsync(linkedProductUsageCoreDataObject);
            if (productCoreDataObject == null)
            {
                // The version fields are left untouched on this path; only the product link is
                // cleared.
                await RemoveProductLinkAsync(ticketCoreDataObject);
                return;
            }

            var productLink = ticketCoreDataObject[FieldNamesTask.ProductLink].GetValue<ILinkValue>();
            if (productLink == null)
            {
                // Without a product link value the version fields are not filled either, because
                // that step runs only after the link target is set.
                return;
            }

            await productLink.SetLinkTargetAsync(productCoreDataObject);
            await FillVersionAndProductGuidAsync(ticketCoreDataObject, linkedProductUsageCoreDataObject);
        }

        private async Task<ICoreDataObject> GetLinkedProductUsageCoreDataObjectAsync(ICoreDataObject ticketCoreDataObject)
        {
            var productUseLink = ticketCoreDataObject[FieldNamesTask.ProductUseLink].GetValue<ILinkValue>();
            if (productUseLink == null)
            {
                return null;
            }

            var link = await productUseLink.GetLinkAsync();
            if (link == null)
            {
                return null;
            }

            // The usage object is resolved through the link's target, since the link value only
            // holds the link.
            return await link.GetTargetCoreDataObjectAsync();
        }

        private async Task<ICoreDataObject> GetProductCoreDataObjectLinkedToProductUsageAsync(ICoreDataObject productUsageCoreDataObject)
        {
            var productLink = productUsageCoreDataObject[FieldNamesProductUsage.ProductLink].GetValue<ILinkValue>();
            if (productLink == null)
            {
                return null;
            }

            var link = await productLink.GetLinkAsync();
            if (link == null)
            {
                return null;
            }

            return await link.GetTargetCoreDataObjectAsync();
        }

        private async Task RemoveProductLinkAsync(ICoreDataObject ticketCoreDataObject)
        {
            // The null-conditional lets a null task end here without touching any link.
            var productLink = ticketCoreDataObject?[FieldNamesTask.ProductLink].GetValue<ILinkValue>();
            if (productLink == null)
            {
                return;
            }

            var link = await productLink.GetLinkAsync();
            if (link == null)
            {
                return;
            }

            // Only the link returned by GetLinkAsync is removed.
            productLink.RemoveLink(link);
        }

        private async Task FillVersionAndProductGuidAsync(ICoreDataObject ticketCoreDataObject, ICoreDataObject linkedProductUsageCoreDataObject)
        {
            string version = linkedProductUsageCoreDataObject[FieldNamesProductUsage.Version].GetValue<string>();
            // The GUID is written to the task even when no matching version record is found or the
            // lookup fails.
            var versionGuid = linkedProductUsageCoreDataObject[FieldNamesProductUsage.VersionGuid].GetValue<GUID>();

            var productVersionDataObject = await GetProductVersionDataObjectForProductAsync(versionGuid);
            if (productVersionDataObject != null)
            {
                // The record's version replaces the usage's own text. For example, with usage text
                // "2.1" and a record showing "2.2" marked not supported, the task gets "2.2"
                // followed by the suffix in parentheses.
                version = CalculateProductVersionFieldValue(productVersionDataObject);
            }

            // This may write null when the usage has no version text and no record was found.
            ticketCoreDataObject[FieldNamesTask.Version].SetValue(version);
            ticketCoreDataObject[FieldNamesTask.VersionGuid].SetValue(versionGuid);
        }

        private string CalculateProductVersionFieldValue(IDataObject productVersionDataObject)
        {
            string version = productVersionDataObject.GetField<string>(FieldNamesProductVersion.Version);
            // A missing NotSupported value is treated as supported, so no suffix is added.
            bool isNotSupported = productVersionDataObject.GetField<bool?>(FieldNamesProductVersion.NotSupported).GetValueOrDefault();
            if (isNotSupported)
            {
                version = $@"{version} ({Strings.TicketProductVersionNotEntitledForSupportVersionSuffix})";
            }

            return version;
        }

        private async Task<IDataObject> GetProductVersionDataObjectForProductAsync(GUID versionGuid)
        {
            // A null GUID skips the backend query entirely.
            if (versionGuid == null)
            {
                return null;
            }

            // The query matches records whose Gguid equals the usage's version GUID, across every
            // team the caller can access.
            var query = new Query
            {
                Filter = new ComparisonFilterGuidComparison(FieldNames.Gguid, ComparisonOperator.Equal, versionGuid),
                TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.ProductVersion)
            };

            try
            {
                var versions = await _backend.GetDataObjectList(ObjectTypeNames.ProductVersion, query);
                // A null result or null object list yields null, and if several records match, the
                // first one is used.
                return versions?.Objects?.FirstOrDefault();
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the caller falls back to the usage's own
                // version text.
                Logger.Error("Failed to load product version", e);
                return null;
            }
        }
    }
}
