/*
 * Holds one app's settings. Definitions are looked up by name. Values are read as effective values
 * or per scope, written singly or in bulk through a configurator callback, and deleted per scope.
 * The ValueChanged event passes the setting name and scope. The container and configurator
 * interfaces serve the bulk read and write calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.InApp.Settings
{
	public interface IInAppSettingValueContainer
	{
		IEnumerable<string> SettingNames { get; }
		TValue Get<TValue>(string settingName);
	}

	public interface IInAppSettingValueConfigurator
	{
		IInAppSettingValueConfigurator Set<TValue>(string settingName, TValue value);
	}

	public interface IInAppSettings
	{
		string InAppId { get; }

		IReadOnlyCollection<string> SettingNames { get; }
		IInAppSettingDefinition GetDefinition(string settingName);

		Task<TValue> GetEffectiveValueAsync<TValue>(string settingName);
		Task<IInAppSettingValueContainer> GetAllEffectiveValuesAsync();

		Task<TValue> GetValueForScopeAsync<TValue>(string settingName, InAppSettingScope scope);
		Task<IInAppSettingValueContainer> GetAllValuesForScopeAsync(InAppSettingScope scope);

		Task SetValueForScopeAsync<TValue>(string settingName, InAppSettingScope scope, TValue value);
		/// <summary>
		/// The configurator's Set returns the configurator, so one callback can chain several Set
		/// calls; replace defaults to false.
		/// </summary>
		Task SetMultipleValuesForScopeAsync(Action<IInAppSettingValueConfigurator> valueConfigurator, InAppSettingScope scope, bool replace = false);

		Task DeleteValueForScopeAsync(string settingName, InAppSettingScope scope);
		event InAppSettingChangedEventHandler ValueChanged;
	}
	/// <summary>
	/// Handlers receive the sender, the setting name and the scope that changed.
	/// </summary>
	public delegate void InAppSettingChangedEventHandler(IInAppSettings sender, string settingName, InAppSettingScope scope);
}
