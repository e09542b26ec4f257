/*
 * Session security that applies no protection and holds no state: it never needs reconfiguration,
 * ignores serialized input and serializes to the empty set.
 */
namespace DorvaLin.CrossApp.Core.Session.Security
{
	internal class NoSessionSecurity : ISessionSecurity
	{
		public SessionSecurityType Type => SessionSecurityType.None;

		public bool NeedsReconfiguration => false;

		public NoSessionSecurity()
		{
		}

		public NoSessionSecurity(SerializedSessionParameters serializedParameters) : this()
		{
		}

		public SerializedSessionParameters Serialize()
		{
			return SerializedSessionParameters.Empty;
		}
	}
}
