/*
 * Receives calls when the server is found reachable or unreachable.
 */
namespace DorvaLin.Core.Base.Backend
{
	public interface IServerReachabilityObserver
	{
		void ServerIsReachable();
		void ServerIsUnreachable();
	}
}
