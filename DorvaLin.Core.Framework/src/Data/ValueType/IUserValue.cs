/*
 * Describes a user value. It can be set asynchronously by username, numeric id or GUID and cleared
 * synchronously. It can be queried for the current user and for candidate users, and rewrapped
 * with scripted suggestions.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.ValueType
{
	public interface IUserValue : IComplexValue
	{
		bool HasValue { get; }
		bool SupportsCustomValues { get; }

		string Username { get; }
		ICorePermissionOwner User { get; }

		Task SetAsync(string username);
		Task SetAsync(int userId);
		Task SetAsync(GUID userGuid);
		void Clear();

		Task<ICorePermissionOwnerCollection> GetPossibleUsersAsync();

		/// <summary>
		/// Returns an IUserValue rather than void, so the result can be used directly.
		/// </summary>
		IUserValue WithScriptedSuggestions(ScriptProperty scriptProperty);
	}
}
