/*
 * Pairs a list of external apps with a string setting and resolves which app to use. ConfiguredApp
 * is the shared lookup: a single app wins outright, and otherwise the stored id is matched against
 * app ids. ConfigureAsync lets the user store a choice through a single-select popup that also
 * offers always ask. GetAppAsync returns the resolved app, or shows a popup for a one-time pick
 * that is not saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors;

namespace DorvaLin.Core.DSL.ViewModel.Service.ExternalApps
{
    /// <summary>
    /// Builds app configurations whose choice is kept as the app id in a string setting; an empty
    /// id means the user is asked each time.
    /// </summary>
    public class ExternalAppConfigurationFactory : IExternalAppConfigurationFactory
    {
        private readonly ISelectorPopupBuilderFactory _selectorPopupBuilderFactory;

        public ExternalAppConfigurationFactory(ISelectorPopupBuilderFactory selectorPopupBuilderFactory)
        {
            _selectorPopupBuilderFactory = selectorPopupBuilderFactory;
        }

        public IExternalAppConfiguration<TExternalApp> Create<TExternalApp>(IReadOnlyList<TExternalApp> availableApps, ISetting<string> setting) where TExternalApp : class, IExternalApp
        {
            // A null list becomes an empty array, so the Count checks below hold and GetAppAsync
            // returns null instead of throwing.
            return new ExternalAppConfiguration<TExternalApp>(availableApps ?? new TExternalApp[0], setting, _selectorPopupBuilderFactory);
        }

        private class ExternalAppConfiguration<TExternalApp> : IExternalAppConfiguration<TExternalApp> where TExternalApp : class, IExternalApp
        {
            private readonly IReadOnlyList<TExternalApp> _availableApps;
            private readonly ISetting<string> _setting;
            private readonly ISelectorPopupBuilderFactory _selectorPopupBuilderFactory;

            public ExternalAppConfiguration(IReadOnlyList<TExternalApp> availableApps, ISetting<string> setting, ISelectorPopupBuilderFactory selectorPopupBuilderFactory)
            {
                _availableApps = availableApps;
                _setting = setting;
                _selectorPopupBuilderFactory = selectorPopupBuilderFactory;
            }

            /// <summary>
            /// With one app there is nothing to choose, so ConfigureAsync does nothing, and zero
            /// apps also give false.
            /// </summary>
            public bool Configurable => _availableApps.Count > 1;

            public string ConfiguredAppDisplayName => ConfiguredApp?.DisplayName ?? Strings.MapAppSelectionAlwaysAskLabel;

            private TExternalApp ConfiguredApp
            {
                get
                {
                    // A single app is returned whatever the setting holds, even an id that names
                    // no app.
                    if (_availableApps.Count == 1)
                    {
                        return _availableApps[0];
                    }

                    var id = _setting.Value;
                    // A stored id that matches no listed app also gives null, so it reads the same
                    // as always ask.
                    return string.IsNullOrEmpty(id) ? null : _availableApps.FirstOrDefault(app => app.Id == id);
                }
            }

            public async Task ConfigureAsync()
            {
                if (!Configurable)
                {
                    return;
                }

                var configuredApp = ConfiguredApp;
                var builder = _selectorPopupBuilderFactory.CreateSingleSelect<TExternalApp>()
                    .WithCancelButton()
                    .WithItem(Strings.MapAppSelectionAlwaysAskLabel, null, configuredApp == null);
                foreach (var app in _availableApps)
                {
                    builder.WithItem(app.DisplayName, app, app == configuredApp);
                }

                var result = await builder.Build().ShowAsync();
                if (result.Type == SelectorPopupResultType.Selected)
                {
                    // Picking always ask stores an empty string, and a cancel leaves the setting
                    // unchanged.
                    _setting.Value = result.Value?.Id ?? string.Empty;
                }
            }

            public async Task<TExternalApp> GetAppAsync()
            {
                if (_availableApps.Count == 0)
                {
                    return null;
                }

                var configuredApp = ConfiguredApp;
                if (configuredApp != null)
                {
                    return configuredApp;
                }

                // This popup has no always-ask entry, and the pick is returned without being
                // written to the setting, so the user is asked again next time.
                var builder = _selectorPopupBuilderFactory.CreateSingleSelect<TExternalApp>().WithCancelButton();
                foreach (var app in _availableApps)
                {
                    builder.WithItem(app.DisplayName, app);
                }

                var result = await builder.Build().ShowAsync();
                // A cancel gives null, the same result as having no apps.
                return result.Type == SelectorPopupResultType.Selected ? result.Value : null;
            }
        }
    }
}
