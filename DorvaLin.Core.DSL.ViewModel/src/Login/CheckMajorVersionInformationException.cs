/*
 * Exception whose message names a server version whose major version does not match; it carries no
 * inner exception.
 */
using DorvaLin.Core.DSL.ViewModel.RuntimeException;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public sealed class CheckMajorVersionInformationException : ApplicationRuntimeException
    {
        public CheckMajorVersionInformationException(System.Version serverVersion)
            : base(string.Format("The major version of '{0}' does not match", serverVersion), null)
        {
        }
    }
}
