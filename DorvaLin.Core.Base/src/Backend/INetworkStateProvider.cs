/*
 * Reports whether a network connection is currently available.
 */
namespace DorvaLin.Core.Base.Backend
{
	public interface INetworkStateProvider
	{
		bool NetworkConnectionAvailable { get; }
	}
}
