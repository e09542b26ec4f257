/*
 * Every non-file URI it receives is stored under the fixed name externallyOpened.gbt in the import
 * folder.
 */
using Android.Net;

namespace DorvaLin.Android.Core.Activity
{
    public abstract class GbtTargetActivityBase : FileOpeningActivity
    {
        protected override string GenerateTemporaryFileName(Uri uri)
        {
            return "externallyOpened.gbt";
        }
    }
}
