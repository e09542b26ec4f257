/*
 * Biometric session security with no parameters of its own: it never asks for reconfiguration,
 * ignores serialized input and serializes to the empty set.
 */
namespace DorvaLin.CrossApp.Core.Session.Security
{
	internal class BiometricsSessionSecurity : ISessionSecurity
	{
		public SessionSecurityType Type => SessionSecurityType.Biometrics;

		public bool NeedsReconfiguration => false;

		public BiometricsSessionSecurity()
		{
		}

		public BiometricsSessionSecurity(SerializedSessionParameters serializedParameters) : this()
		{
		}

		public SerializedSessionParameters Serialize()
		{
			return SerializedSessionParameters.Empty;
		}
	}
}
