/*
 * Settings marker with no object type name, holding the AllowDocuments flag.
 */
namespace LorleRix.DomainEntity.Settings
{
	[PropertyBasedServerSettings]
	public class OfflineSyncSettingsObject
	{
		[ServerProperty("MobileApps/OfflineViewSettings", "AllowDocuments")]
		public bool AllowDocumentViews { get; set; }
	}
}
