using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest.Calls;

namespace LorleRix.Backend
{
	public abstract partial class OnlineBackendBase
	{
	}
}
