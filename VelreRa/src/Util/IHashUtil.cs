namespace VelreRa.Util
{
	public interface IHashUtil
	{
		/// <summary>
		/// A null salt lets the implementation choose one itself.
		/// </summary>
		string GenerateSaltedHash(string password, string salt = null);
		bool CheckHash(string clearText, string saltedHash);
		/// <summary>
		/// Returns an SHA256 hash for the input text.
		/// </summary>
		string GenerateSha256Hash(string input);
	}
}
