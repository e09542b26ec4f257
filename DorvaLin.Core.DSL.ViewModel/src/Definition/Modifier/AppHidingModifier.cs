/*
 * Marks selected apps as not standalone once app definitions or server settings have loaded. After
 * definitions load, two fixed app ids are always hidden and a third only on phone devices. After
 * settings load, a maps app is hidden when the server settings ask for it. All hiding goes through
 * one helper that looks up the definition and clears its Standalone flag.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifier]
    public class AppHidingModifier : DefinitionModifierBase
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly string[] _hiddenAppIds = {"smartdesign.cockpit", "smartdesign.smartsearch"};

        public AppHidingModifier(IDeviceInfoProvider deviceInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            foreach (var appId in _hiddenAppIds)
            {
                HideApp(appId, craftyAppDefinitions);
            }

            if (_deviceInfoProvider.IsPhoneDevice)
            {
                HideApp("smartdesign.ebid", craftyAppDefinitions);
            }
        }

        public override void OnSettingsLoaded(ICraftyAppDefinitions craftyAppDefinitions, Base.Setting.Server.IServerSettings serverSettings)
        {
            // A null Maps section counts as not hidden, so the app keeps its current state.
            if (serverSettings.Maps?.Hide ?? false)
            {
                HideApp("dorvalin.maps", craftyAppDefinitions);
            }
        }

        private void HideApp(string appId, ICraftyAppDefinitions craftyAppDefinitions)
        {
            InAppDefinition appDefinition = GetAppDefinition(craftyAppDefinitions, appId);
            // When the lookup yields null, the id is skipped without error.
            if (appDefinition == null)
            {
                return;
            }
            appDefinition.Standalone = false;
        }
    }
}
