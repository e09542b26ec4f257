/*
 * Backend exception with a fixed failed-offline-operation message; the parameterless constructor
 * passes null as the inner exception.
 */
using System;
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
	public class OfflineInternalServerException : BackendException
	{
		public OfflineInternalServerException() : this(null) { }
		public OfflineInternalServerException(Exception innerException) : base("Failed executing the offline operation.", innerException) { }
	}
}
