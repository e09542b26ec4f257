/*
 * Looks up an app's settings by in-app id through the Try pattern's bool result and out parameter;
 * initialization is internal to this assembly.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.InApp.Settings
{
	public interface IInAppSettingsRepository
	{
		internal Task InitializeAsync();

		bool TryGetSettings(string inAppId, out IInAppSettings inAppSettings);
	}
}
