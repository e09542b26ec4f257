using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.State.Items
{
    /// <summary>
    /// A state item that hands its value to the web app as JSON.
    /// </summary>
    public interface IWebAppSerializableStateItem : IWebAppStateItem, IWebAppInteropSerializable
    {
    }
}
