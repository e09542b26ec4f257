/*
 * Adapts an IInAppSettings instance for the web app settings base: reads return effective values,
 * while single writes, bulk writes and deletes all go to the User scope.
 */
namespace DorvaLin.Core.Framework.WebApp.Settings
{
	using System.Threading.Tasks;
	using InApp.Settings;

	internal class WebAppEffectiveInAppSettings : WebAppInAppSettingsBase
	{
		public WebAppEffectiveInAppSettings(IInAppSettings inAppSettings) : base(inAppSettings)
		{
		}

		/// <summary>
		/// Reads ask for the effective value rather than a User-scope value, unlike the write and
		/// delete methods below.
		/// </summary>
		protected override async Task<object> GetValueAsync(string settingName)
		{
			return await InAppSettings.GetEffectiveValueAsync<object>(settingName);
		}

		protected override async Task SetValueAsync(string settingName, object value)
		{
			await InAppSettings.SetValueForScopeAsync(settingName, InAppSettingScope.User, value);
		}

		protected override async Task SetMultipleValuesAsync(System.Action<IInAppSettingValueConfigurator> configurator, bool overwrite)
		{
			await InAppSettings.SetMultipleValuesForScopeAsync(configurator, InAppSettingScope.User, overwrite);
		}

		protected override async Task DeleteValueAsync(string settingName)
		{
			await InAppSettings.DeleteValueForScopeAsync(settingName, InAppSettingScope.User);
		}

		protected override async Task<IInAppSettingValueContainer> GetAllValuesAsync()
		{
			return await InAppSettings.GetAllEffectiveValuesAsync();
		}
	}
}
