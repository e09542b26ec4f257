using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync
{
    /// <summary>
    /// The object types the OpenSync database handles: records of the editable types are stored
    /// and changed offline (a document too: one created offline waits with its file in the pending
    /// uploads, see AvailabilitySet.ArchiveDocumentCreationAvailable), the read-only types are stored
    /// with their files (e-mails) or for the sales lists (products, articles), and views are stored
    /// for addresses.
    /// </summary>
    public class OpenSyncConfiguration : IOpenSyncConfiguration
    {
        private static readonly HashSet<ObjectTypeName> EditableObjectTypeNames = new HashSet<ObjectTypeName>
        {
            ObjectTypeNames.Address,
            ObjectTypeNames.Appointment,
            ObjectTypeNames.Opportunity,
            ObjectTypeNames.OpportunityPosition,
            ObjectTypeNames.Document
        };

        private static readonly HashSet<ObjectTypeName> ReadOnlyObjectTypeNames = new HashSet<ObjectTypeName>
        {
            ObjectTypeNames.EMail,
            ObjectTypeNames.Product,
            ObjectTypeNames.Article
        };

        private static readonly HashSet<ObjectTypeName> ViewObjectTypeNames = new HashSet<ObjectTypeName>
        {
            ObjectTypeNames.Address
        };

        public bool IsEditable(ObjectTypeName objectTypeName)
        {
            return EditableObjectTypeNames.Contains(objectTypeName);
        }

        public bool IsSupportedObjectTypeNameForDataObjects(ObjectTypeName objectTypeName)
        {
            return EditableObjectTypeNames.Contains(objectTypeName) || ReadOnlyObjectTypeNames.Contains(objectTypeName);
        }

        public bool IsSupportedObjectTypeNameForViews(ObjectTypeName objectTypeName)
        {
            return ViewObjectTypeNames.Contains(objectTypeName);
        }
    }
}
