/*
 * Creates the app's page controls: regular and light buttons, image, logo, label, link, password
 * and PIN inputs, title, and title with icon. Each call returns the interface type for its own
 * control.
 */
namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppControlFactory
    {
        ICrossAppButtonControl CreateButton();

        ICrossAppButtonControl CreateLightButton();

        ICrossAppImageControl CreateImage();

        ICrossAppLogoControl CreateLogo();

        ICrossAppLabelControl CreateLabel();

        ICrossAppLinkControl CreateLink();

        ICrossAppPasswordInputControl CreatePasswordInput();

        ICrossAppPinInputControl CreatePinInput();

        ICrossAppTitleControl CreateTitle();

        ICrossAppTitleWithIconControl CreateTitleWithIcon();
    }
}
