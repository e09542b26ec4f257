/*
 * Builds a typed external-app configuration from the list of available apps and a string setting
 * that holds the choice.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Setting;

namespace DorvaLin.Core.DSL.ViewModel.Service.ExternalApps
{
    public interface IExternalAppConfigurationFactory
    {
        IExternalAppConfiguration<TExternalApp> Create<TExternalApp>(IReadOnlyList<TExternalApp> availableApps, ISetting<string> setting) where TExternalApp : class, IExternalApp;
    }
}
