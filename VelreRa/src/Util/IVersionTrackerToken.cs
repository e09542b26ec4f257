namespace VelreRa.Util
{
	/// <summary>
	/// Each token remembers the version it last saw and compares it with the current version.
	/// </summary>
	public interface IVersionTrackerToken
	{
		/// <summary>
		/// Checks whether there are any changes with respect to the last update.
		/// </summary>
		/// <param name="updateVersionAutomatically">Automatically updates the version tracker;
		/// if set to true, the last update version will always be equal to the current version.
		/// </param>
		bool HasChanges(bool updateVersionAutomatically = true);

		/// <summary>
		/// Updates the current version to equal the last update version.
		/// Clarification: Versions are NOT additive. They are simply enumerated with your own version numbers.
		/// </summary>
		void Update();
	}
}
