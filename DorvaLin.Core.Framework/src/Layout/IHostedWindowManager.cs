/*
 * Sets up a window from window parameters and returns it, with a separate Reset call.
 */
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Layout
{
	public interface IHostedWindowManager
	{
		IWindow Setup(WindowParameters windowParameters);

		void Reset();
	}
}
