/*
 * Handle for one event registration, with a settable id, that serializes itself for a given
 * interop object id.
 */
namespace DorvaLin.Core.Framework.WebApp.Interop.Events {
    public interface IWebAppInteropEventRegistration : IWebAppInteropSerializableObjectMember {
        int Id { get; set; }

        void Unregister();
    }
}
