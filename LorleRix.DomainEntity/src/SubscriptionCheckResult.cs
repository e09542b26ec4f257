/*
 * Result of a subscription check, holding a user-activated flag and an id, converted by
 * SubscriptionCheckResultConverter.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
	[JsonConverter(typeof(SubscriptionCheckResultConverter))]
    [PublicAPI]
    public class SubscriptionCheckResult
    {
        public bool UserActivated { get; set; }
        public string Id { get; set; }

		public override bool Equals(object obj)
		{
			var that = obj as SubscriptionCheckResult;
			// The static object.Equals handles a null Id on either side, so two results with null
			// ids and the same flag are equal.
			return that != null &&
			       Equals(that.UserActivated, UserActivated) &&
			       Equals(that.Id, Id);
		}

		/// <summary>
		/// A null Id adds 0 to the hash.
		/// </summary>
		public override int GetHashCode()
		{
			// ReSharper disable NonReadonlyMemberInGetHashCode
			return UserActivated.GetHashCode() ^ (Id?.GetHashCode() ?? 0);
			// ReSharper restore NonReadonlyMemberInGetHashCode
		}
    }
}
