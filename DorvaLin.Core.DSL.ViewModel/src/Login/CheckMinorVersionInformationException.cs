/*
 * Exception whose message names a server version whose minor version does not match; it carries no
 * inner exception.
 */
using DorvaLin.Core.DSL.ViewModel.RuntimeException;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public sealed class CheckMinorVersionInformationException : ApplicationRuntimeException
    {
        public CheckMinorVersionInformationException(System.Version serverVersion)
            : base(string.Format("The minor version of '{0}' does not match", serverVersion), null)
        {
        }
    }
}
