/*
 * Joins one or more owner sequences into one enumerable collection and finds owners in it by id,
 * GUID, display name, or domain plus display name. Each lookup is a linear FirstOrDefault scan
 * over this collection's own enumerator, so the lists are enumerated again on every call. The
 * first match in list order wins. Name matches use the current UI culture and ignore case.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    internal class CorePermissionOwnerCollection : ICorePermissionOwnerCollection
    {
        private readonly IEnumerable<ICorePermissionOwner>[] _permissionOwnerLists;

        public CorePermissionOwnerCollection(params IEnumerable<ICorePermissionOwner>[] permissionOwnerLists)
        {
            // ToArray copies the array of lists, so later changes to the caller's array do not
            // change which lists are held. The lists themselves are kept by reference.
            _permissionOwnerLists = permissionOwnerLists.ToArray();
        }


        /// <inheritdoc />
        public bool TryGetById(int permissionOwnerId, out ICorePermissionOwner permissionOwner)
        {
            // With no match the out value is null and the result is false. With duplicate ids, the
            // owner from the earliest list is returned.
            permissionOwner = this.FirstOrDefault(owner => owner.Id == permissionOwnerId);
            return permissionOwner != null;
        }

        /// <inheritdoc />
        public bool TryGetByGuid(GUID permissionOwnerGuid, out ICorePermissionOwner permissionOwner)
        {
            permissionOwner = this.FirstOrDefault(owner => owner.Gguid.Equals(permissionOwnerGuid));
            return permissionOwner != null;
        }

        /// <inheritdoc />
        public bool TryGetByDisplayName(string displayName, out ICorePermissionOwner permissionOwner)
        {
            permissionOwner = this.FirstOrDefault(owner => MatchesDisplayName(owner, displayName));
            return permissionOwner != null;
        }

        /// <inheritdoc />
        public bool TryGetByDomainAndDisplayName(string domainName, string displayName, 
            out ICorePermissionOwner permissionOwner)
        {
            permissionOwner = this.FirstOrDefault(owner => MatchesDisplayName(owner, displayName) && 
                MatchesDomainName(owner, domainName));
            return permissionOwner != null;
        }

        /// <summary>
        /// The comparison follows the calling thread's current UI culture, so "admin" and "ADMIN"
        /// match, and results for some letters can differ between cultures.
        /// </summary>
        private bool MatchesDisplayName(ICorePermissionOwner permissionOwner, string displayName)
        {
            return CultureInfo.CurrentUICulture.CompareInfo.Compare(
                        permissionOwner.DisplayName, 
                        displayName, 
                        CompareOptions.IgnoreCase) == 0;
        }

        private bool MatchesDomainName(ICorePermissionOwner permissionOwner, string domainName)
        {
            return CultureInfo.CurrentUICulture.CompareInfo.Compare(
                        permissionOwner.DomainName,
                        domainName,
                        CompareOptions.IgnoreCase) == 0;
        }

        /// <inheritdoc />
        public IEnumerator<ICorePermissionOwner> GetEnumerator()
        {
            // A single list is enumerated directly, without the SelectMany wrapper. Two or more
            // lists are flattened in the order they were passed.
            if (_permissionOwnerLists.Length == 1)
            {
                return _permissionOwnerLists[0].GetEnumerator();
            }
            return _permissionOwnerLists.SelectMany(permissionOwnerList => permissionOwnerList).GetEnumerator();            
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// With zero lists the enumerator yields nothing, so every TryGet method returns false.
        /// </summary>
        public static ICorePermissionOwnerCollection Empty { get; } =
            new CorePermissionOwnerCollection(new IEnumerable<ICorePermissionOwner>[0]);
    }
}
