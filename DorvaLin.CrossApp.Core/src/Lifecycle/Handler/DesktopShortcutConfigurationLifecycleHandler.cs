/*
 * On login, asks the desktop shortcut service to update its configuration, but only when the
 * desktop shortcuts feature is available. No other lifecycle event is overridden here.
 */
#region

using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Features.DesktopShortcut;

#endregion

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    /// <summary>
    /// Needed for desktopshortcut synchronization.
    /// </summary>
    public class DesktopShortcutConfigurationLifecycleHandler : LifecycleHandlerBase
    {
        public DesktopShortcutConfigurationLifecycleHandler(IDesktopShortcutService desktopShortcutService, IFeatureSet featureSet)
        {
            _desktopShortcutService = desktopShortcutService;
            _featureSet = featureSet;
        }

        public override async Task OnLoginAsync()
        {
            // The feature check comes first, so the service is not called at all when the feature
            // is switched off.
            if (!_featureSet.DesktopShortcuts.IsAvailable) return;

            await _desktopShortcutService.UpdateConfigurationAsync();
        }

        private readonly IDesktopShortcutService _desktopShortcutService;
        private readonly IFeatureSet _featureSet;
    }
}
