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
		Temp
	}
}
