/*
 * PIN session security that holds one PIN, saves and restores it under a single parameter key, and
 * checks entered PINs against it.
 */
using System;

namespace DorvaLin.CrossApp.Core.Session.Security
{
	internal class PinSessionSecurity : ISessionSecurity
	{
		private const string PARAMETER_PIN = "pin";

		private readonly string _pin;

		public SessionSecurityType Type => SessionSecurityType.Pin;

		/// <summary>
		/// A null PIN, as passed to the string constructor, makes the security ask for
		/// reconfiguration.
		/// </summary>
		public bool NeedsReconfiguration => _pin == null;

		public PinSessionSecurity(string pin)
		{
			_pin = pin;
		}

		public PinSessionSecurity(SerializedSessionParameters serializedParameters)
		{
			if (!serializedParameters.TryGetValue(PARAMETER_PIN, out _pin))
				throw new ArgumentException("Missing pin in parameters.");
		}

		public SerializedSessionParameters Serialize()
		{
			return new SerializedSessionParameters.Builder()
				.Set(PARAMETER_PIN, _pin)
				.Build();
		}

		public bool Verify(string pin)
		{
			// The comparison is exact and case-sensitive, and a null stored PIN rejects every
			// input.
			return _pin != null && _pin.Equals(pin);
		}
	}
}
