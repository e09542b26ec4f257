using LorleRix.DomainEntity.Resources;
using LorleRix.DomainEntity.Security;
using LorleRix.Backend.Transaction;
using LorleRix.Backend.Transaction.Changes;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Extensions.Xml;
using LorleRix.Backend.Login;
using LorleRix.Backend.Login.Rest;
using LorleRix.Backend.Rest.Calls;

namespace LorleRix.Backend
{
	public abstract partial class OnlineBackendBase
	{
	}
}
