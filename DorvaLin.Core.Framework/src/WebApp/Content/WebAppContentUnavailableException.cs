using System;

namespace DorvaLin.Core.Framework.WebApp.Content
{
    /// <summary>
    /// Thrown when web app content that is served from the server is asked for while the server cannot be reached.
    /// </summary>
    public class WebAppContentUnavailableException : Exception
    {
    }
}
