namespace LorleRix.Backend.Rest
{
	/// <summary>
	/// Identifies which server API a REST session talks to; each has its own path.
	/// </summary>
	public enum RestApi
	{
		Xrm,
		AuthServer,
		Sso
	}
}
