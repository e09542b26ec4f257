/*
 * Opens the survey form for a given survey data object.
 */
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface ISurveyService
    {
        void OpenSurveyForm(ICoreDataObject surveyCoreDataObject);
    }
}
