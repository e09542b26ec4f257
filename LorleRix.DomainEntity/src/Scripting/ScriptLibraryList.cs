/*
 * An ETag-tagged, read-only sequence of script libraries that serializes through
 * ScriptLibraryListConverter.
 */
using VelreRa.Rest;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Scripting
{
    [JsonConverter(typeof(ScriptLibraryListConverter))]
    public class ScriptLibraryList : IEnumerable<ScriptLibrary>, IETagObject
    {
        private readonly ScriptLibrary[] _scriptLibraries;

        public string ETag { get; set; }

        public ScriptLibraryList(IEnumerable<ScriptLibrary> scriptLibraries)
        {
            // Copies the input into an array, so later changes to the source sequence do not show
            // here. A null source throws.
            _scriptLibraries = scriptLibraries.ToArray();
        }

        public IEnumerator<ScriptLibrary> GetEnumerator()
        {
            // Enumerates in the order the libraries were given.
            return _scriptLibraries.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
