/*
 * Toggles one sub-option of a cockpit section, stored in the shared settings map keyed first by
 * object type name and then by the option key. Reading IsActive returns false when either level is
 * missing. Writing creates the section entry if needed, sets the flag, assigns the dictionary back
 * to the setting's Value and raises a property change.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public class CockpitSectionOptionViewModel : WidgetViewModel
    {
        private readonly ISettings _settings;
        private readonly string _key;
        /// <summary>
        /// Together with _key, this selects the flag in settings and forms the accessibility id.
        /// </summary>
        public readonly ObjectTypeName ObjectTypeName;

        public string MainTitle { get; }

        public CockpitSectionOptionViewModel(string key, ObjectTypeName objectTypeName, string title, ISettings settings)
        {
            _key = key;
            ObjectTypeName = objectTypeName;
            MainTitle = title;
            _settings = settings;
        }

        public virtual bool IsActive
        {
            get
            {
                // A missing section leaves setting null.
                _settings.CockpitSectionsVisibility.Value.TryGetValue(ObjectTypeName, out var setting);
                if (setting == null)
                {
                    return false;
                }

                // A missing key leaves isActive at its default of false.
                setting.SubOptions.TryGetValue(_key, out var isActive);
                return isActive;
            }
            set
            {
                var cockpitSectionsSettings = GetSectionsSettings();

                // Must run before SetValueToSettings, which indexes the section entry directly and
                // would throw KeyNotFoundException if it were absent.
                CreateSettingForSectionIfNecessary(cockpitSectionsSettings);

                SetValueToSettings(value, cockpitSectionsSettings);

                // Assigns the modified dictionary back to the setting's Value after the entry and
                // flag are in place.
                ReStoreSectionsSettings(cockpitSectionsSettings);

                OnPropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// For example, type name Order with key Open gives Order_Open.
        /// </summary>
        protected override string LocalAccessibilityId => $"{ObjectTypeName}_{_key}";

        private Dictionary<ObjectTypeName, CockpitSectionSetting> GetSectionsSettings() => _settings.CockpitSectionsVisibility.Value;

        private void CreateSettingForSectionIfNecessary(Dictionary<ObjectTypeName, CockpitSectionSetting> cockpitSectionsSettings)
        {
            if (SettingForThisSectionDoesNotExist())
            {
                cockpitSectionsSettings[ObjectTypeName] = new CockpitSectionSetting();
            }
        }

        private bool SettingForThisSectionDoesNotExist()
        {
            // Reads the settings again rather than the dictionary passed to its caller.
            _settings.CockpitSectionsVisibility.Value.TryGetValue(ObjectTypeName, out var setting);
            return setting == null;
        }

        private void SetValueToSettings(bool value, Dictionary<ObjectTypeName, CockpitSectionSetting> cockpitSectionsSettings)
        {
            cockpitSectionsSettings[ObjectTypeName].SubOptions[_key] = value;
        }

        private void ReStoreSectionsSettings(Dictionary<ObjectTypeName, CockpitSectionSetting> cockpitSectionsSettings)
        {
            _settings.CockpitSectionsVisibility.Value = cockpitSectionsSettings;
        }
    }
}
