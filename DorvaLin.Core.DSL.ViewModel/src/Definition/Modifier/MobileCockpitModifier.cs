/*
 * Builds the mobile cockpit app. When the server-side feature is available it takes the app from
 * the loaded definitions, and otherwise it creates and registers a new one. It then sets the app's
 * name, its standalone flag and its initial intent. A transition sends that intent to a single
 * Cockpit form. Two arrow commands are registered, which the form header refers to by id. Last, an
 * entry for the app is inserted at the front of the app network root.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Navigation;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition.Cockpit;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifierAttribute]
    public class MobileCockpitModifier : DefinitionModifierBase
    {
        private const string OPEN_COCKPIT_INTENT = "smartdesign.cockpit.mobile.OpenCockpit";
        /// <summary>
        /// Decides whether the cockpit app is taken from the loaded definitions or built here.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        public MobileCockpitModifier(IFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            InAppDefinition cockpitAppDefinition;

            // On this path the app must already exist. If it is absent, the method returns before
            // registering intents, commands or the app network entry.
            if (_featureSet.ServerSideMobileCockpit.IsAvailable)
            {
                cockpitAppDefinition = GetAppDefinition(craftyAppDefinitions, "smartdesign.cockpit.mobile");
                if (cockpitAppDefinition == null)
                {
                    return;
                }
            }
            else
            {
                // The indexer replaces any existing entry with the same id, so the new definition
                // always wins.
                cockpitAppDefinition = new InAppDefinition("smartdesign.cockpit.mobile");
                craftyAppDefinitions.InApps[cockpitAppDefinition.Id] = cockpitAppDefinition;
            }

            cockpitAppDefinition.Name = Strings.InAppCockpitName;
            cockpitAppDefinition.Standalone = true;
            // Together with InitialIntent below, opening the app raises OpenCockpit, and this
            // transition resolves that intent to the Cockpit form.
            cockpitAppDefinition.InternalTransitions.Add(
                new TransitionDefinition(OPEN_COCKPIT_INTENT, "smartdesign.cockpit.mobile.Cockpit"));
            cockpitAppDefinition.InitialIntent = new IntentProperty(OPEN_COCKPIT_INTENT);
            var openCockpitIntent = new IntentDefinition(OPEN_COCKPIT_INTENT);
            craftyAppDefinitions.Intents[openCockpitIntent.Id] = openCockpitIntent;
            // A definition that was loaded may have no Forms dictionary. Any Cockpit form already
            // in it is replaced.
            if (cockpitAppDefinition.Forms == null)
                cockpitAppDefinition.Forms = new Dictionary<string, FormDefinition>();
            cockpitAppDefinition.Forms["smartdesign.cockpit.mobile.Cockpit"] = CreateForm();

            // Registers the next_day command with a right-arrow icon, which the header places in
            // ActionDefaults.
            var previousDayCommand = new CommandDefinition("smartdesign.cockpit.mobile", "smartdesign.cockpit.mobile.next_day")
            {
                Style = CommandStyle.Link,
                Icon = CrossCraftyCommandIcons.GetPlatformIcon("right-arrow")
            };
            craftyAppDefinitions.Commands[previousDayCommand.Id] = previousDayCommand;

            // Registers the previous_day command with a left-arrow icon, which the header places
            // in ViewActionDefaults.
            var nextDayCommand = new CommandDefinition("smartdesign.cockpit.mobile", "smartdesign.cockpit.mobile.previous_day")
            {
                Style = CommandStyle.Link,
                Icon = CrossCraftyCommandIcons.GetPlatformIcon("left-arrow")
            };
            craftyAppDefinitions.Commands[nextDayCommand.Id] = nextDayCommand;

            // Runs on both paths, once the app definition is set up.
            AddCockpitToAppNetwork(craftyAppDefinitions);
        }

        /// <summary>
        /// Inserting at index 0 puts the cockpit before every other root child. InitialSelection
        /// marks it as the entry selected at start.
        /// </summary>
        private void AddCockpitToAppNetwork(ICraftyAppDefinitions craftyAppDefinitions)
        {
            var appNetworkItemDefinitions = craftyAppDefinitions.AppNetwork.Root.Children;
            var index = 0;

            appNetworkItemDefinitions.Insert(index, new AppNetworkAppItemDefinition
            {
                DisplayName = Strings.InAppCockpitName,
                Id = "smartdesign.cockpit.mobile",
                InitialSelection = true
            });
        }

        /// <summary>
        /// The form has only a Read state, whose header holds the day commands and whose content is
        /// the cockpit widget.
        /// </summary>
        private FormDefinition CreateForm()
        {
            var form = new FormDefinition("smartdesign.cockpit.mobile.Cockpit", "smartdesign.cockpit.mobile")
            {
                States = new Dictionary<FormState, StateDefinition>
                {
                    {
                        FormState.Read, new StateDefinition
                        {
                            Mode = FormState.Read,
                            Header = CreateHeaderDefinition(),
                            Content = new CockpitDefinition()
                        }
                    }
                }
            };
            return form;
        }

        private IFormHeaderDefinition CreateHeaderDefinition()
        {
            // The title is null. The actions point to the command ids registered in
            // OnAppDefinitionsLoaded, so those ids must match.
            var headerDefinition = new DefaultHeaderDefinition
            {
                Title = null,
                ActionDefaults = new List<ActionProperty>()
                {
                    new CommandProperty("smartdesign.cockpit.mobile.next_day")
                },
                ViewActionDefaults = new List<ActionProperty>()
                {
                    new CommandProperty("smartdesign.cockpit.mobile.previous_day")
                }
            };
            return headerDefinition;
        }
    }
}
