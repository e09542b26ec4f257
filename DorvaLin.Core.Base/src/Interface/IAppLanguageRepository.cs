using System.Collections.Generic;

namespace DorvaLin.Core.Base.Interface
{
    /// <summary>
    /// The UI languages the app offers.
    /// </summary>
    public interface IAppLanguageRepository
    {
        IEnumerable<string> Languages { get; }

        bool SupportsLanguage(string language);
    }
}
