/*
 * Sets the startup language, lets the user choose a language, and updates the language stored for
 * the last login.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface ILanguageService
    {
        void InitializeStartupLanguage();

        Task ChooseLanguage();

        void UpdateLastLoginLanguage();
    }
}
