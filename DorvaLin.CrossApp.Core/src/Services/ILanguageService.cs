/*
 * Language handling: the supported list is set from product language strings or from server
 * languages. SetLanguage picks automatic selection or an override, and ExecuteWithLanguageAsync
 * runs a function under the given settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.Core.Services
{
    public interface ILanguageService
    {
        IEnumerable<ServerSupportedLanguage> SupportedLanguages { get; }

        void InitializeWithProductLanguages(IEnumerable<string> productLanguages);

        void InitializeWithServerLanguages(IReadOnlyCollection<ServerSupportedLanguage> serverLanguages);

        void SetLanguage(bool automaticLanguage, string languageOverride);

        Task ExecuteWithLanguageAsync(bool automaticLanguage, string languageOverride, System.Func<Task> func);
    }
}
