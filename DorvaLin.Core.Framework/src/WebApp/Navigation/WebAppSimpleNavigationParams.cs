/*
 * Defines a navigation-parameters type that adds no members of its own to its base class.
 */
#region

using DorvaLin.Core.Base;

#endregion

namespace DorvaLin.Core.Framework.WebApp.Navigation
{
    public class WebAppSimpleNavigationParams : WebAppNavigationParams
    {
        /// <summary>
        /// Both arguments go unchanged to the base constructor.
        /// </summary>
        public WebAppSimpleNavigationParams(string intentId, bool openInNewTab) : base(intentId, openInNewTab)
        {
        }
    }
}
