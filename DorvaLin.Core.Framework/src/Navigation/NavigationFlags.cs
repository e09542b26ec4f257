using System;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// Members are powers of two, so they combine with the bitwise or operator and are tested with
    /// HasFlag or a bitwise and; a new member needs the next unused bit, 1024.
    /// </summary>
    [Flags]
    public enum NavigationFlags
    {

        /// <summary>
        /// None has no bits set, so HasFlag(None) is always true.
        /// </summary>
        None = 0,

        /// <summary>
        /// Open this in a new tab.
        /// </summary>
        OpenInNewTab = 1,


        /// <summary>
        /// Label a navigation as "startup navigation", meaning that it is not triggered by user interaction with an intent.
        /// </summary>
        StartupNavigation = 2,


        /// <summary>
        /// Label a navigation as "app navigation", meaning that it navigates to a completely new app (and not a single form within the current app).
        /// </summary>
        AppNavigation = 4,


        /// <summary>
        /// Label a navigation as "application navigation", meaning that it is a navigation performed to a completely new app.
        /// The user did not explicitly choose to navigate to this app though.
        /// This is different from <see cref="AppNavigation"/> which means that the intent clearly navigates to a new app.
        /// </summary>
        ImplicitAppNavigation = 8,


        /// <summary>
        /// Label a navigation as "new tab navigation", meaning that is is a navigation which opens a new tab (i.e. a history stack) in the current app.
        /// </summary>
        NewTabNavigation = 16,


        /// <summary>
        /// Example: ReplaceSourceForm combined with StartupNavigation is 34.
        /// </summary>
        ReplaceSourceForm = 32,


        /// <summary>
        /// Label a navigation as "root group navigation", meaning that this navigation intent was interpreted as a root group intent.
        /// </summary>
        RootGroupNavigation = 64,


        /// <summary>
        /// Label a navigation as "sub group navigation", meaning that this navigation intent was interpreted as a sub group intent.
        /// </summary>
        SubGroupNavigation = 128,


        /// <summary>
        /// Label a navigation as "implicit sub group navigation", meaning that a navigation to a IAttributeViewForm will be overriden into a sub group navigation with initial property navigation.
        /// </summary>
        ImplicitGroupNavigation = 256,


        /// <summary>
        /// Label a frame whose pages the user selected himself. Read by 017 AppSelectorStartingAppNavigationModifier (a name of
        /// another version); no navigation of this version sets it, so that check stays false.
        /// </summary>
        PagesSelected = 512

    }
}
