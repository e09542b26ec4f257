/*
 * Exposes the enabled and disabled app ids and the target clients of the configuration.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Base.Configuration
{
	public interface IAppConfiguration
	{
		IEnumerable<string> EnabledAppIds { get; }
		IEnumerable<string> DisabledAppIds { get; }
		IEnumerable<TargetClient> TargetClients { get; }
	}
}
