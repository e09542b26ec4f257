/*
 * Provides global script library sources and an asynchronous initialization step.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Scripting.Library
{
   public interface IScriptLibraryRepository
   {
      Task InitializeAsync();

      IEnumerable<ScriptLibrarySource> GlobalLibraries { get; }
   }
}
