/*
 * Lets the user pick a default image quality from three fixed choices. The selector setting base
 * class reads the current choice through GetSelectedItem and writes a new choice through
 * SaveNewValueToSettings. Both go through the UserSetDefaultImageQuality setting.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Settings
{
	public class DefaultImageQualitySettingsViewModel : SelectorSettingViewModel<ImageQualityValue>
	{
		public DefaultImageQualitySettingsViewModel(IPopupViewModelFactory popupViewModelFactory
			, ISettings settings
			, IWindowManager windowManager)
			: base(popupViewModelFactory, windowManager, settings)
		{
			Choices = new List<ImageQualityValue> {ImageQualityValue.Small, ImageQualityValue.Medium, ImageQualityValue.Original};
			PopupCaption = Strings.DefaultImageQualitySettingCaption;
		}

		protected override ImageQualityValue GetSelectedItem()
		{
			// The stored quality type is looked up as a selector item. SaveNewValueToSettings
			// writes back that item's ImageQualityType, so both directions use the same key.
			return ImageQualityValue.Get(_settings.UserSetDefaultImageQuality.Value);
		}

		protected override void SaveNewValueToSettings(ImageQualityValue newlySelectedItem)
		{
			_settings.UserSetDefaultImageQuality.Value = newlySelectedItem.ImageQualityType;
		}
	}
}
