/*
 * Script module that reads a server setting from the session by group and key. It returns the
 * string value, or ScriptValues.Undefined when the setting is absent.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Modules;

namespace DorvaLin.Core.Framework.Scripting.ServerProperties
{
    public class ScriptServerPropertiesModuleObject : ScriptModuleObjectBase
    {
        private readonly ISession _session;

        /// <summary>
        /// One instance serves all script contexts, and it holds only the session reference.
        /// </summary>
        public override ScriptModuleObjectReusingStrategy ReusingStrategy => ScriptModuleObjectReusingStrategy.ReusedOnAllContexts;

        public ScriptServerPropertiesModuleObject(ISession session)
        {
            _session = session;
        }

        [ScriptObjectMethod("readProperty")]
        public Task<object> ReadPropertyAsync(string key, string group)
        {
            if (!_session.Settings.TryGet(group, key, out string value))
            {
                return Task.FromResult<object>(ScriptValues.Undefined);
            }

            return Task.FromResult<object>(value);
        }
    }
}
