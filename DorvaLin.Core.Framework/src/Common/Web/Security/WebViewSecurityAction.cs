/*
 * Lists the security decisions; Default comes first, so it is also the zero value.
 */
namespace DorvaLin.Core.Framework.Common.Web.Security
{
    public enum WebViewSecurityAction
    {
        Default,
        Deny,
        Allow
    }
}
