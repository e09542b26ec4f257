using System.Collections.Generic;

namespace DorvaLin.Core.CrossApplication
{
    /// <summary>
    /// The product layer of the older app shell: its languages, its static setup and its
    /// registrations.
    /// </summary>
    public interface IServerApp
    {
        IEnumerable<string> SupportedLanguages { get; }

        void InitializeStaticComponents();

        void RegisterComponents();
    }
}
