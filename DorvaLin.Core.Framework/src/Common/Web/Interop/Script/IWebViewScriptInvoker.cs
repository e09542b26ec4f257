/*
 * Declares script execution in a web view. A script can run without a result, evaluate to one
 * typed value, or evaluate to a collection of typed values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Script
{
    public interface IWebViewScriptInvoker
    {
        Task ExecuteAsync(string script);
        Task<IReadOnlyCollection<T>> EvaluateAllAsync<T>(string script);
        Task<T> EvaluateAsync<T>(string script);
    }
}
