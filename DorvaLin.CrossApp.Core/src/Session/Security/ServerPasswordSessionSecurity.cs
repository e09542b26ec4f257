/*
 * Server-password session security with no state of its own: it never needs reconfiguration,
 * ignores serialized input and serializes to the empty set.
 */
namespace DorvaLin.CrossApp.Core.Session.Security
{
	internal class ServerPasswordSessionSecurity : ISessionSecurity
	{
		public SessionSecurityType Type => SessionSecurityType.ServerPassword;

		public bool NeedsReconfiguration => false;

		public ServerPasswordSessionSecurity()
		{
		}

		public ServerPasswordSessionSecurity(SerializedSessionParameters serializedParameters) : this()
		{
		}

		public SerializedSessionParameters Serialize()
		{
			return SerializedSessionParameters.Empty;
		}
	}
}
