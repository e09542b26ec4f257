/*
 * Exposes the current logo with a LogoChanged event, applies customizations from a session's
 * storage, and resets them asynchronously.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.CrossApp.Core.Session.Storage;

namespace DorvaLin.CrossApp.Core.Services
{
    public interface ICustomizationsService
    {
        ICrossImage Logo { get; }

        event EventHandler LogoChanged;

        Task ApplySessionCustomizationsAsync(ISessionStorage sessionStorage);

        Task ResetCustomizationsAsync();
    }
}
