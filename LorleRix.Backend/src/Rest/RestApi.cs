namespace LorleRix.Backend.Rest
{
	/// <summary>
	/// Identifies which server API a REST session talks to; each has its own path.
	/// </summary>
	public enum RestApi
	{
		Xrm,
		AuthServer,
		Sso,

		// The names the app's callers use for the Xrm API.
		Default = Xrm,
		Mobile = Xrm,
		Online = Xrm,
		Context = Xrm,
		V30 = Xrm
	}
}
