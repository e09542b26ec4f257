/*
 * Declares the product's non-exported storage content provider, which can grant URI permissions,
 * under a fixed authority.
 */
using Android.Content;
using DorvaLin.Android.Core.Platform;

namespace DorvaLin.Android.gW.Platform
{
    [ContentProvider(
        new[] { AuthorityId },
        Exported = false,
        GrantUriPermissions = true)]
    public class StorageContentProviderGw : StorageContentProvider
    {
        // A single constant feeds both the manifest attribute and the Authority property, so the
        // two always match.
        private const string AuthorityId = "example.gwx.providers.documentarchive";

        public override string Authority => AuthorityId;
    }
}
