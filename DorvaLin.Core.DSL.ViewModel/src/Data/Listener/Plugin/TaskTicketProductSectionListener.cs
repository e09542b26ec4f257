/*
 * This fills a ticket task's section from its linked product. When a ticket object is set, the
 * listener subscribes to Changed on the product link value. An added link starts a deferred async
 * lookup of the product, whose section is copied only when the task has none yet. Any other link
 * change clears the task's section.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK", EditingOnly = true)]
    public class TaskTicketProductSectionListener : CoreDataObjectListenerBase
    {
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            if (coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>() != true)
                return;

            // If the link value is null, no handler is attached for this object.
            var productLink = coreDataObject[FieldNames.Task.ProductLink].GetValue<DorvaLin.Core.Framework.Data.ValueType.ILinkValue>();
            if (productLink == null) 
                return;

            productLink.Changed += OnProductLinkChanged;
        }

        private void OnProductLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Any link change other than a newly set product, such as removal, clears the section.
            if (eventArgs.Change != CoreLinkChange.Added)
            {
                coreDataObject[FieldNames.Task.Section].SetValue<string>(null);
            }
            else
            {
                // An existing section is kept; the product only supplies a value when the task's
                // section is empty.
                if (!string.IsNullOrEmpty(coreDataObject[FieldNames.Task.Section].GetValue<string>()))
                    return;

                // The async product lookup runs through the event's ExecuteDeferral, with the
                // changed link captured from the event arguments.
                eventArgs.ExecuteDeferral(async () => await UpdateProductSectionAsync(coreDataObject, eventArgs.Link));
            }
        }

        private async Task UpdateProductSectionAsync(ICoreDataObject coreDataObject, ICoreLink link)
        {
            // A missing target object or an empty product section leaves the task's section
            // untouched.
            var productDataObject = await link.GetTargetCoreDataObjectAsync();
            if (productDataObject == null)
                return;

            var sectionIdString = productDataObject[FieldNames.Product.Section].GetValue<string>();
            if (string.IsNullOrEmpty(sectionIdString))
                return;

            coreDataObject[FieldNames.Task.Section].SetValue(sectionIdString);
        }
    }
}
