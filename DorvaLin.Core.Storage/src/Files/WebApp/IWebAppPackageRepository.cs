using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Custom;
using System.Threading;

namespace DorvaLin.Core.Storage.Files.WebApp
{
    public interface IWebAppPackageRepository
    {
        /// <summary>
        /// Looks up a widget package by app id and widget id.
        /// </summary>
        Task<IWebAppPackage> GetWidgetPackageAsync(string appId, string widgetId, CancellationToken? cancellationToken = default);

        /// <summary>
        /// There is one API package; it takes no id.
        /// </summary>
        Task<IWebAppPackage> GetApiPackageAsync(CancellationToken? cancellationToken = null);

        /// <summary>
        /// When there are packages with a hash that is not used, then they should be deleted.
        /// </summary>
        /// <param name="apiContentPackageHash">the result of <see cref="LorleRix.DomainEntity.Synchronization.ISyncData.ApiContentPackageHash"/></param>
        /// <param name="widgetDefinitions">Cross widget definitions - has to contain <see cref="CustomWidgetDefinition.ContentPackageHash"/>, but not the
        /// content of the custom widget package. It will be loaded separately by this repository.</param>
        internal Task UpdatePackagesAsync(string apiContentPackageHash, IEnumerable<CustomWidgetDefinition> widgetDefinitions, CancellationToken? cancellationToken = default);
    }
}
