/*
 * Exposes global script libraries together with an asynchronous initialization step.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Scripting.Library
{
    public interface IGlobalScriptLibraryRepository
    {

        Task InitializeAsync();
        IEnumerable<GlobalScriptLibrary> Libraries { get; }

    }
}
