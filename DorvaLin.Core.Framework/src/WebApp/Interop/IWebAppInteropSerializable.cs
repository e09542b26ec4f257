/*
 * Two JSON serialization contracts: one standalone, and one for members that need the id of their
 * owning interop object.
 */
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Framework.WebApp.Interop {
    public interface IWebAppInteropSerializable {
        JToken Serialize();
    }

    public interface IWebAppInteropSerializableObjectMember {
        JToken Serialize(int interopObjectId);
    }
}
