/*
 * Turns an app network item id or url into a value that carries its type, item id, parent group
 * and a canonical url, and builds such values directly from ids. Parsing goes from
 * TryCreateFromUrl through CreateFromUrl, which either reads a scheme url's path segments in
 * CreateFromParameters or splits a bare legacy id with a regex. Every path ends in the public
 * factories, which rebuild the url with CreateUrl. That rebuilt url is the struct's identity for
 * equality and hashing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DorvaLin.Core.DSL.Model.InApp.Network;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
    /// <summary>
    /// Represents a reference to an AppNetworkItem referrable through a url of the form
    /// dorvalin://appnetwork/inapp/parentGroupId/inAppId
    /// dorvalin://appnetwork/inapp/inAppId
    /// </summary>
    public readonly struct AppNetworkItemReference : IEquatable<AppNetworkItemReference>
    {
        /// <summary>
        /// Everything before the first colon is the in-app id and anything after it is the parent
        /// group, so "a1:g1" gives a1 and g1, while "a1" leaves the parent group empty. A match
        /// that runs past the five-second timeout throws instead of failing.
        /// </summary>
        private static readonly Regex LegacyIdRegex = new Regex(@"^(?<inAppId>[^\:]+)(?:\:(?<parentGroupId>.+))?$", RegexOptions.None, TimeSpan.FromSeconds(5));
        private const string SCHEME = "dorvalin";
        private const string REFERENCETYPE = "appnetwork";
        private const string TYPE_INAPP = "inapp";
        private const string TYPE_GROUP = "group";
        private const string TYPE_VIEW = "view";
        private const string TYPE_RECORD = "record";

        public AppNetworkItemType Type { get; }
        public string ItemId { get; }
        public string ParentGroupId { get; }
        public string Url { get; }

        public static bool TryCreateFromUrl(string inAppReferenceUrl, out AppNetworkItemReference reference)
        {
            var parsedReference = CreateFromUrl(inAppReferenceUrl);
            // On failure the out value is the default struct, whose strings are all null.
            reference = parsedReference ?? default(AppNetworkItemReference);
            return parsedReference.HasValue;
        }

        private static AppNetworkItemReference? CreateFromUrl(string inAppReferenceUrl)
        {
            if (string.IsNullOrEmpty(inAppReferenceUrl)) return null;

            // The "://" must come after at least one character. Input without it, or that Uri
            // cannot parse, falls through to the legacy id form.
            if (inAppReferenceUrl.IndexOf("://", StringComparison.Ordinal) > 0 && Uri.TryCreate(inAppReferenceUrl, UriKind.Absolute, out var referenceUri))
            {
                if(!string.Equals(referenceUri.Scheme, SCHEME, StringComparison.OrdinalIgnoreCase) ||
                   !string.Equals(referenceUri.Host, REFERENCETYPE, StringComparison.OrdinalIgnoreCase))
                    return null;

                return CreateFromParameters(referenceUri.AbsolutePath.Trim('/').Split('/'));
            }
            else
            {
                var legacyIdMatch = LegacyIdRegex.Match(inAppReferenceUrl);
                if(!legacyIdMatch.Success)
                    return null;

                var inAppId = legacyIdMatch.Groups["inAppId"].Value;
                // When the optional group did not match, Value is an empty string rather than
                // null, so the item is filed under "root".
                var parentGroupId = legacyIdMatch.Groups["parentGroupId"].Value;

                //Backwards compat where you only have the group id for navigating back to the app selection
                if(string.Equals(inAppId, @"smartdesign.appselection", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(parentGroupId))
                    return CreateFromGroupId(parentGroupId);

                return CreateFromInAppId(inAppId, parentGroupId);
            }
        }

        private static AppNetworkItemReference? CreateFromParameters(IReadOnlyList<string> parameters)
        {
            if(parameters.Count < 2 || string.IsNullOrEmpty(parameters[0]) || string.IsNullOrEmpty(parameters[1]))
                return null;

            var type = parameters[0].ToLowerInvariant();
            if(string.IsNullOrEmpty(type))
                return null;

            // Group references use only the second segment; any later segments are ignored.
            if(type.Equals(TYPE_GROUP))
                return CreateFromGroupId(parameters[1]);

            //If there is a third paramater, the second paramater is parentId and third is id - otherwise second and third paramaters are both id
            var parentGroupId = parameters.Count > 2 ? parameters[1] : null;
            // "inapp/a1" gives id a1 with no parent, while "inapp/g1/a1" gives parent g1 and id
            // a1.
            var id = parameters.Count > 2 ? parameters[2] : parameters[1];

            switch(type)
            {
                case TYPE_INAPP:
                    return CreateFromInAppId(id, parentGroupId);
                case TYPE_VIEW:
                    return CreateFromViewId(id, parentGroupId);
                case TYPE_RECORD:
                    return CreateFromRecordId(id, parentGroupId);
                default:
                    return null;
            }
        }

        public static AppNetworkItemReference CreateFromInAppId(string inAppId, string parentGroupId = null)
        {
            return CreateFromItemId(AppNetworkItemType.App, TYPE_INAPP, inAppId, parentGroupId);
        }

        public static AppNetworkItemReference CreateFromViewId(string viewId, string parentGroupId = null)
        {
            return CreateFromItemId(AppNetworkItemType.View, TYPE_VIEW, viewId, parentGroupId);
        }

        public static AppNetworkItemReference CreateFromRecordId(string recordId, string parentGroupId = null)
        {
            return CreateFromItemId(AppNetworkItemType.Record, TYPE_RECORD, recordId, parentGroupId);
        }

        private static AppNetworkItemReference CreateFromItemId(AppNetworkItemType inAppType, string urlType, string inAppId, string parentGroupId)
        {
            // An empty parent becomes "root", so "inapp/a1" and "inapp/root/a1" build the same url
            // and compare equal.
            var parentGroup = string.IsNullOrEmpty(parentGroupId) ? "root" : parentGroupId;
            return new AppNetworkItemReference(CreateUrl(urlType, parentGroup, inAppId), inAppType, inAppId, parentGroup);
        }

        public static AppNetworkItemReference CreateFromGroupId(string groupId)
        {
            // Group references keep the group id as ItemId and leave ParentGroupId null.
            return new AppNetworkItemReference(CreateUrl(TYPE_GROUP, groupId, null), AppNetworkItemType.Group, groupId, null);
        }

        private static string CreateUrl(string type, string param1, string param2)
        {
            return $"{SCHEME}://{REFERENCETYPE}/{type}/" + (string.IsNullOrEmpty(param2) ? $"{param1}" : $"{param1}/{param2}");
        }

        private AppNetworkItemReference(string url, AppNetworkItemType type, string itemId, string parentGroupId)
        {
            Url = url;
            Type = type;
            ItemId = itemId;
            ParentGroupId = parentGroupId;
        }

        public bool Equals(AppNetworkItemReference other)
        {
            // Only the url decides equality, compared case-insensitively; two default values have
            // null urls and are equal.
            return string.Equals(Url, other.Url, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return obj is AppNetworkItemReference appNetworkItemReference && Equals(appNetworkItemReference);
        }

        public override int GetHashCode()
        {
            // A default value with a null url hashes to 0.
            return Url?.ToLowerInvariant().GetHashCode() ?? 0;
        }
    }
}
