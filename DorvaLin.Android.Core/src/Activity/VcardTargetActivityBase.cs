/*
 * Gives every opened vCard the same fixed temporary file name, whatever its URI.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Views;

namespace DorvaLin.Android.Core.Activity
{
    public abstract class VcardTargetActivityBase : FileOpeningActivity
    {
        protected override string GenerateTemporaryFileName(Uri uri)
        {
            return "externallyOpened.vcf";
        }
    }
}
