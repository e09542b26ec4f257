/*
 * Builds every storage location for one session from its id: a value-storage section name, a
 * settings store tied to a section built from that name, and per-session data and cache subfolders
 * under a shared Sessions folder.
 */
using VelreRa.Storage;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Storage;

namespace DorvaLin.CrossApp.Core.Session.Storage
{
	internal class SessionStorage : ISessionStorage
	{
		private const string VALUESTORAGE_SECTION_TEMPLATE = "Session_{0}";
		private const string SETTINGSTORAGE_SECTION_TEMPLATE = "{0}_Settings";
		private const string FOLDER_SESSION = "Sessions";

		public string ValueStorageSection { get; }
		public ISettingStorage SettingStorage { get; }
		public ICrossPlatformFolder DataFolder { get; }
		public ICrossPlatformFolder CacheFolder { get; }

		public SessionStorage(ISettingStorageProvider settingStorageProvider, IStorageProvider storageProvider, string sessionId)
		{
			ValueStorageSection = string.Format(VALUESTORAGE_SECTION_TEMPLATE, sessionId);

			// For session id "abc", the value section is "Session_abc" and the settings section is
			// "Session_abc_Settings".
			var settingStorageSection = string.Format(SETTINGSTORAGE_SECTION_TEMPLATE, ValueStorageSection);
			SettingStorage = settingStorageProvider.GetForSection(settingStorageSection);

			DataFolder = storageProvider.DataFolder.GetSubFolder(FOLDER_SESSION, sessionId);
			CacheFolder = storageProvider.CacheFolder.GetSubFolder(FOLDER_SESSION, sessionId);
		}
	}
}
