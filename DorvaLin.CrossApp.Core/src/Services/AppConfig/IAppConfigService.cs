/*
 * Single entry point that accepts an AppConfigData to handle.
 */
namespace DorvaLin.CrossApp.Core.Services.AppConfig
{
    public interface IAppConfigService
    {
        void HandleData(AppConfigData appConfigData);
    }
}
