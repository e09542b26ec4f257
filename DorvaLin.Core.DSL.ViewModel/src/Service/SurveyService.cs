/*
 * Opens an online survey for a survey data object in a popup window. The link is read from the
 * object and placed into the survey frame widget of a custom questionnaire form, and that form is
 * wrapped in a popup and shown. Any missing piece ends the call without showing anything or
 * reporting an error.
 */
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public class SurveyService : ISurveyService
    {
        private readonly IFormViewModelFactory _formViewModelFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;

        public SurveyService(IFormViewModelFactory formViewModelFactory, IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager)
        {
            _formViewModelFactory = formViewModelFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }

        public void OpenSurveyForm(ICoreDataObject surveyCoreDataObject)
        {
            // Check objects
            if (surveyCoreDataObject == null)
                return;

            // Read url
            var onlineSurveyFormLinkUrl = surveyCoreDataObject["GWONLINELINKWEB"].GetValue<string>();
            // The web link is preferred; the other link field is read only when the web one is
            // null or empty.
            if (string.IsNullOrEmpty(onlineSurveyFormLinkUrl))
                onlineSurveyFormLinkUrl = surveyCoreDataObject["GWONLINELINK"].GetValue<string>();

            // Check url
            if (string.IsNullOrEmpty(onlineSurveyFormLinkUrl))
                return;

            // Creation form with survey control
            var formViewModel = _formViewModelFactory.CreateCustomForm("dorvalin.questionaire", "dorvalin.questionaire.QuestionaireForm", null);
            // The form is created fresh on every call; its layout, named by the two identifiers
            // above, must contain a SurveyHtmlFrameViewModel or nothing is shown.
            var surveyHtmlFrameViewModel = formViewModel.FindWidgetByType<SurveyHtmlFrameViewModel>();

            // Fill form and create popup
            if (surveyHtmlFrameViewModel == null)
                return;
            surveyHtmlFrameViewModel.SurveyUrl = onlineSurveyFormLinkUrl;
            // The popup gets an empty title and no dialog buttons.
            var popupViewModel = _popupViewModelFactory.CreateFromForm(formViewModel, string.Empty,
                Enumerable.Empty<DorvaLin.Core.Framework.Layout.Popup.Button.DialogPopupButton>());
            _windowManager.ShowPopup(popupViewModel);
        }
    }
}
