namespace DorvaLin.Core.Framework.WebApp.Interop
{
    /// <summary>
    /// Marks a native object that is handed to web apps as an interop object; its members marked
    /// with WebAppInteropObjectProperty and WebAppInteropObjectMethod are what the page sees.
    /// </summary>
    public interface IWebAppAutoInteropObject
    {
    }
}
