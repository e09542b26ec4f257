/*
 * Holds two flags in one group, each false until set. Neither names a backend, so the attribute's
 * BackendSpecified stays false for both.
 */
using LorleRix.DomainEntity.Dossier;

namespace DorvaLin.Core.Base.Setting.Server
{
    using DorvaLin.Core.Base.Setting.Server.Property;
    
    
    [PropertyBasedServerSettings()]
    public class OfflineSyncSettingsObject
    {
        [ServerProperty("MobileApps/OfflineViewSettings", "AllowDocuments")]
        public bool AllowDocumentViews { get; set; }

        [ServerProperty("MobileApps/OfflineViewSettings", "AllowEmails")]
        public bool AllowEmailViews { get; set; }
    }
}
