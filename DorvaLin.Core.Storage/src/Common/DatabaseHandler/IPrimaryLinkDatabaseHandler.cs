/*
 * Declares one asynchronous lookup of the primary link parents of an object, identified by its
 * type name and GUID.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
	public interface IPrimaryLinkDatabaseHandler
	{
		Task<PrimaryLinkParentList> LoadPrimaryLinkParentsAsync(ObjectTypeName sourceObjectTypeName, GUID sourceGuid);
	}
}
