/*
 * This is a shared base for app selector layout modifiers. Its helpers read navigation flags from
 * requests, treating a null request as having none, and tell which selector width a display class
 * gets. It also builds requests that open an app in a source form through the navigation decision
 * service. The default app request takes the group shown by the source form's AppSelectorViewModel
 * and picks that group's default app. When there is no group, it opens a fixed fallback app id.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
    [LayoutModifier]
    public class AppSelectorLayoutModifierBase : LayoutModifierBase
    {
        protected readonly INavigationDecisionService NavigationDecisionService;
        protected readonly ISpecialInAppReferenceProvider SpecialInAppReferenceProvider;
        /// <summary>
        /// This is evaluated on each access, so it always reflects the provider's current
        /// DefaultRootInApp.
        /// </summary>
        protected string DefaultFallbackAppId => SpecialInAppReferenceProvider.DefaultRootInApp.InAppId;

        /// <summary>
        /// The compact display class (one allowed column) gets a one-column selector; the wider ones
        /// (two or more allowed columns, see LayoutExtensions.GetAllowedColumnCount) a two-column selector.
        /// </summary>
        private readonly ISet<DisplayClass> _oneColumnClasses = new HashSet<DisplayClass>
        {
            DisplayClass.Small
        };

        private readonly ISet<DisplayClass> _twoColumnClasses = new HashSet<DisplayClass>
        {
            DisplayClass.Medium,
            DisplayClass.Large,
            DisplayClass.XLarge
        };

        public AppSelectorLayoutModifierBase(INavigationDecisionService navigationDecisionService, ISpecialInAppReferenceProvider specialInAppReferenceProvider)
        {
            NavigationDecisionService = navigationDecisionService;
            SpecialInAppReferenceProvider = specialInAppReferenceProvider;
        }

        /// <summary>
        /// A display class that is in neither set makes both this check and HasTwoColumnSelector
        /// return false.
        /// </summary>
        protected bool HasOneColumnSelector(DisplayClass displayClass)
        {
            return _oneColumnClasses.Contains(displayClass);
        }

        protected bool HasTwoColumnSelector(DisplayClass displayClass)
        {
            return _twoColumnClasses.Contains(displayClass);
        }

        protected bool IsStartupNavigation(NavigationRequest navigationRequest)
        {
            return IsNavigationFlagSet(navigationRequest, NavigationFlags.StartupNavigation);
        }

        protected bool IsAppNavigation(NavigationRequest navigationRequest)
        {
            return IsNavigationFlagSet(navigationRequest, NavigationFlags.AppNavigation);
        }

        protected bool IsImplicitAppNavigation(NavigationRequest navigationRequest)
        {
            return IsNavigationFlagSet(navigationRequest, NavigationFlags.ImplicitAppNavigation);
        }

        protected bool IsNewTabNavigation(NavigationRequest navigationRequest)
        {
            return IsNavigationFlagSet(navigationRequest, NavigationFlags.NewTabNavigation);
        }

        protected bool IsRootGroupSelectorNavigation(NavigationRequest navigationRequest)
        {
            return IsNavigationFlagSet(navigationRequest, NavigationFlags.RootGroupNavigation);
        }

        protected bool IsSubGroupSelectorNavigation(NavigationRequest navigationRequest)
        {
            return IsNavigationFlagSet(navigationRequest, NavigationFlags.SubGroupNavigation);
        }

        private bool IsNavigationFlagSet(NavigationRequest navigationRequest, NavigationFlags navigationFlags)
        {
            // A null request counts as carrying no flags, so every Is...Navigation helper returns
            // false for null instead of throwing.
            if (navigationRequest == null)
            {
                return false;
            }

            // HasFlag is true only when every bit of the given value is also set in the request's
            // Flags.
            return navigationRequest.Flags.HasFlag(navigationFlags);
        }

        protected NavigationRequest CreateImplicitDefaultAppNavigationRequest(IFormViewModel sourceForm)
        {
            return CreateDefaultAppNavigationRequest(sourceForm, NavigationFlags.ImplicitAppNavigation);
        }

        protected NavigationRequest CreateDefaultAppNavigationRequest(IFormViewModel sourceForm)
        {
            return CreateDefaultAppNavigationRequest(sourceForm, NavigationFlags.None);
        }

        /// <summary>
        /// The only difference between the two public variants is the base flags:
        /// ImplicitAppNavigation or None. The app choice and the extra flags added below are the
        /// same for both.
        /// </summary>
        private NavigationRequest CreateDefaultAppNavigationRequest(IFormViewModel sourceForm,
            NavigationFlags navigationFlags)
        {
            // This is null when sourceForm is null, when its root widget is not an
            // AppSelectorViewModel, or when that selector has no group. Each of these cases goes
            // to the fallback request below.
            IGroupAppNetworkItem currentGroup = (sourceForm?.RootWidget as AppSelectorViewModel)?.Group;
            if (currentGroup != null)
            {
                // The root group uses the provider's root default app, and any other group asks
                // the provider for its own default.
                var defaultAppForGroup = currentGroup.IsRootGroup
                    ? SpecialInAppReferenceProvider.DefaultRootInApp
                    : SpecialInAppReferenceProvider.GetDefaultInAppForGroup(currentGroup);
                // An empty default app adds ImplicitAppNavigation to the caller's flags. For
                // example, None with an empty app yields ImplicitAppNavigation, the same result as
                // the implicit variant gives.
                NavigationRequest navigationRequest = CreateNavigationRequest(sourceForm, defaultAppForGroup.InAppId,
                    navigationFlags |
                    (defaultAppForGroup.IsEmptyInApp ? NavigationFlags.ImplicitAppNavigation : NavigationFlags.None));
                // The style is set only when a target form exists; an empty default app keeps the
                // default style (this version's FormStyle has no toolbar-menu variant).
                if (defaultAppForGroup.IsEmptyInApp && navigationRequest.TargetForm != null)
                {
                    navigationRequest.TargetForm.Style = FormStyle.Default;
                }

                return navigationRequest;
            }

            // The fallback is always marked implicit, whatever flags the caller passed in.
            NavigationRequest fallbackRequest = CreateNavigationRequest(sourceForm, "smartdesign.appselection.none", NavigationFlags.ImplicitAppNavigation);
            fallbackRequest.TargetForm.Style = FormStyle.Default;
            return fallbackRequest;
        }

        protected NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, string appId,
            NavigationFlags navigationFlags = NavigationFlags.None)
        {
            // Only this exact id gains RootGroupNavigation, so IsRootGroupSelectorNavigation then
            // returns true for the request. For example, None becomes RootGroupNavigation, and
            // flags the caller already set are kept.
            if (appId == "smartdesign.appselection")
            {
                navigationFlags |= NavigationFlags.RootGroupNavigation;
            }

            // The combined flag set is not applied here; it is handed to the decision service
            // through an options callback.
            NavigationRequest navigationRequest =
                NavigationDecisionService.CreateInAppInitialNavigationRequest(sourceForm, appId,
                    options => { options.WithFlag(navigationFlags); });
            return navigationRequest;
        }
    }
}
