/*
 * On the Gw backend, mirrors an opportunity's three vendor links into plain fields. Adding a link
 * writes its target GUID into the matching vendor GUID field. Removing a link clears that GUID
 * field and the matching vendor information field. The handler is attached when the data object is
 * set and filters link changes by the link definition's attribute.
 */
using System.Collections.Generic;

using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWOPPORTUNITY", EditingOnly = true, Backend = XrmBackend.Gw)]
    public class OpportunityVendorListener : CoreDataObjectListenerBase
    {
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            coreDataObject.Links.LinkChanged += OnLinkChanged;
        }

        private void OnLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Links whose definition is not attributed yield a null attribute and are ignored, as
            // are attributes outside the three vendor slots.
            var linkAttribute = (eventArgs.Link.Definition as ICoreAttributedLinkDefinition)?.Attribute;
            if (string.IsNullOrEmpty(linkAttribute) ||
                !VendorLinkAttributes.Contains(linkAttribute))
            {
                return;
            }

            // Change kinds other than Added and Removed are ignored.
            switch (eventArgs.Change)
            {
                case CoreLinkChange.Added:
                    HandleVendorLinkAdded(coreDataObject, linkAttribute, eventArgs.Link);
                    break;
                case CoreLinkChange.Removed:
                    HandleVendorLinkRemoved(coreDataObject, linkAttribute);
                    break;
            }
        }

        private void HandleVendorLinkAdded(ICoreDataObject coreDataObject, string linkAttribute, ICoreLink link)
        {
            // Example: adding a "VENDOR2" link sets VENDORGUID2 to the link's target GUID. The
            // vendor information field is not touched on add.
            if (VendorGuidFieldNames.TryGetValue(linkAttribute, out var vendorGuidField))
            {
                coreDataObject[vendorGuidField].SetValue(link.TargetGuid);
            }
        }

        private void HandleVendorLinkRemoved(ICoreDataObject coreDataObject, string linkAttribute)
        {
            if (VendorGuidFieldNames.TryGetValue(linkAttribute, out var vendorGuidField))
            {
                coreDataObject[vendorGuidField].SetValue<GUID>(null);
            }

            if (VendorInfoFieldNames.TryGetValue(linkAttribute, out var vendorInfoField))
            {
                coreDataObject[vendorInfoField].SetValue<string>(null);
            }
        }

        /// <summary>
        /// All three tables share the same attribute keys, so a new vendor slot needs an entry in
        /// each.
        /// </summary>
        private static readonly HashSet<string> VendorLinkAttributes = new HashSet<string>
        {
            "VENDOR", "VENDOR2", "VENDOR3"
        };

        private static readonly IDictionary<string, FieldName> VendorGuidFieldNames = new Dictionary<string, FieldName>
        {
            { "VENDOR", "VENDORGUID" },
            { "VENDOR2", "VENDORGUID2" },
            { "VENDOR3", "VENDORGUID3" }
        };

        private static readonly IDictionary<string, FieldName> VendorInfoFieldNames = new Dictionary<string, FieldName>
        {
            { "VENDOR", "VENDORINFORMATION" },
            { "VENDOR2", "VENDORINFORMATION2" },
            { "VENDOR3", "VENDORINFORMATION3" }
        };
    }
}
