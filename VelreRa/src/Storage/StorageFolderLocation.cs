namespace VelreRa.Storage
{
	/// <summary>
	/// Identifies which standard folder a folder belongs to; External covers paths outside the app
	/// folders.
	/// </summary>
	public enum StorageFolderLocation
	{
		AppData,
		AppPublic,
		AppShared,
		External,
		Cache,
		Temp,
		// The names the platform providers use for the same locations.
		Roaming = AppData,
		Persistent = AppData,
		Local = AppPublic,
		Common = AppShared,
		Cloud = External,
		Temporary = Temp
	}
}
