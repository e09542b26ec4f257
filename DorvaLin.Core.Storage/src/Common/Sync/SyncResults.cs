/*
 * Declares a parameterless void delegate type for a finished-successfully event.
 */
using System.Collections.Concurrent;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Sync
{
	public delegate void FinishedSuccessfullyEventHandler();
}
