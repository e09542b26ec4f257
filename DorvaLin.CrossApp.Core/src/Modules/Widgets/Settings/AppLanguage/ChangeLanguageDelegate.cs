/*
 * Async callback taking the automatic-language flag and a language override string.
 */
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.AppLanguage
{
    public delegate Task ChangeLanguageDelegate(bool automaticLanguage, string languageOverride);
}
