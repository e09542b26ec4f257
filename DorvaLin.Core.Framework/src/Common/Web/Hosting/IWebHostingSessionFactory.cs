using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Web.Hosting
{
    /// <summary>
    /// Sessions are created asynchronously and are disposable.
    /// </summary>
    public interface IWebHostingSessionFactory
    {
        Task<IWebHostingSession> CreateSessionAsync();
    }
}
