/*
 * Immutable input for basic reauthentication. HttpUsername feeds the new login check,
 * InvalidatedRemotely chooses the prompt text, and Tenant and Username appear in that prompt only
 * when they are not empty.
 */
namespace DorvaLin.CrossApp.Core.Session.Authentication.Basic
{
	public class BasicSessionReauthenticationData : ISessionReauthenticationData
	{
		public string HttpUsername { get; }

		public string Tenant { get; }

		public string Username { get; }

		public bool InvalidatedRemotely { get; }

		public BasicSessionReauthenticationData(
			string httpUsername,
			string tenant,
			string username,
			bool invalidatedRemotely)
		{
			HttpUsername = httpUsername;
			Tenant = tenant;
			Username = username;
			InvalidatedRemotely = invalidatedRemotely;
		}
	}
}
