/*
 * Creates Android views for the cross-app control interfaces. Buttons, labels, links and titles
 * are inflated from layout resources. Image, logo, password and PIN controls are constructed
 * directly with the inherited Context. The logo control also receives the logo from the
 * customizations service that is passed in at construction.
 */
using DorvaLin.Android.Core.Views.Controls.App;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Services;

namespace DorvaLin.Android.Core.Views.Controls
{
    public class CrossAppControlFactory : ControlFactory, ICrossAppControlFactory
    {
        private readonly ICustomizationsService _customizationsService;

        public CrossAppControlFactory(ICustomizationsService customizationsService)
        {
            _customizationsService = customizationsService;
        }

        public ICrossAppButtonControl CreateButton()
        {
            return Inflate<AppButtonControl>(Resource.Layout.AppControl_Button);
        }

        public ICrossAppButtonControl CreateLightButton()
        {
            return Inflate<AppLightButtonControl>(Resource.Layout.AppControl_LightButton);
        }

        public ICrossAppImageControl CreateImage()
        {
            return new AppImageControl(Context);
        }

        public ICrossAppLogoControl CreateLogo()
        {
            // The logo is read from the customizations service each time a logo control is
            // created, so each new control gets the service's current value.
            return new AppLogoControl(Context, _customizationsService.Logo);
        }

        public ICrossAppLabelControl CreateLabel()
        {
            return Inflate<AppLabelControl>(Resource.Layout.AppControl_Label);
        }

        public ICrossAppLinkControl CreateLink()
        {
            return Inflate<AppLinkControl>(Resource.Layout.AppControl_Link);
        }

        public ICrossAppPasswordInputControl CreatePasswordInput()
        {
            return new AppPasswordInputControl(Context);
        }

        public ICrossAppPinInputControl CreatePinInput()
        {
            return new AppPinInputControl(Context);
        }

        public ICrossAppTitleControl CreateTitle()
        {
            return Inflate<AppTitleControl>(Resource.Layout.AppControl_Title);
        }

        public ICrossAppTitleWithIconControl CreateTitleWithIcon()
        {
            return Inflate<AppTitleWithIconControl>(Resource.Layout.AppControl_TitleWithIcon);
        }

        /// <summary>
        /// Context must be an Activity: the explicit cast throws for any other Context, and a null
        /// Context yields null. Because no parent is passed, the layout root's layout_ attributes
        /// are not applied. The result is null when the inflated root is not a T.
        /// </summary>
        T Inflate<T>(int layout) where T : global::Android.Views.View
        {
            return ((global::Android.App.Activity)Context)?.LayoutInflater.Inflate(layout, null) as T;
        }
    }
}
