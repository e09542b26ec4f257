using System.Collections.Generic;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.DSL.Model.Widget.Custom;
using LorleRix.DomainEntity.Crafty;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The address card's EBID action (AddressActionsViewModel and BusinessCardViewModel build it): EBID company
    /// information is a licensed service, offered only to a user whose licence holds EBID_INSIGHTS and who has the
    /// ALLOWINSIGHT privilege, for an address that carries an EBID number; the tap opens the EBID app with the address.
    /// </summary>
    public class DslViewModelAddressActionsTests
    {
        private readonly HashSet<string> _licensedModules = new HashSet<string>();
        private readonly HashSet<string> _privileges = new HashSet<string>();
        private readonly List<object[]> _navigations = new List<object[]>();
        private readonly IntentProperty _ebidIntent;
        private readonly ICoreDataObject _address;
        private readonly FormViewModel _ownerForm;
        private readonly AddressShowEbidInformationActionViewModel _action;

        public DslViewModelAddressActionsTests()
        {
            FieldNames.ProductSpecificNamesRepository = new GwProductSpecificNamesRepository();
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            definitions.ResolveByObjectTypeName("ADDRESS").AddField(
                new FieldDefinition(FieldNames.Address.EbidNumber, FieldType.String) { Right = FieldRight.Full, IsDatabaseField = true });
            var factory = TestRecords.Factory(definitions);
            var stored = new DataObject((ObjectTypeName) "ADDRESS");
            stored.SetField(FieldNames.Gguid, "0x0123456789ABCDEF0123456789ABCDEF");
            stored.SetField(FieldNames.Address.EbidNumber, "DE4711");
            definitions.TryGetObjectType("ADDRESS", out ObjectType addressType);
            _address = factory.Create(stored, addressType);

            var owner = DslViewModelAddressDuplicateCheckTests.Fake<ISessionOwner>.Create();
            owner.Fake.Answers["IsModuleLicensed"] = args => _licensedModules.Contains((string) args[0]);
            owner.Fake.Answers["IsPrivilegedOperationAvailable"] = args => _privileges.Contains((string) args[0]);
            var session = DslViewModelAddressDuplicateCheckTests.Fake<ISession>.Create();
            session.Fake.Answers["get_Owner"] = args => owner.Instance;

            // The app definitions as the program loads them: parsed, then set into the DefinitionRepository.
            var crafty = new CraftyDefinitionsParser((ISession) null).Parse(new[] { new CraftyAppsJson { ETag = "e1", Apps = JArray.Parse(@"[{
                'id': 'smartdesign.ebid', 'name': 'EBID',
                'intents': [ { 'id': 'smartdesign.ebid.ShowCompany' } ],
                'navigation': { 'initialization': 'smartdesign.ebid.ShowCompany' } }]") } }, null);
            var inApps = new InAppDefinitionRepository();
            var definitionRepository = new DefinitionRepository(inApps, new ObjectTypeDefinitionRepository(), new CommandDefinitionRepository(),
                new IntentDefinitionRepository(), new ScriptingDefinitionRepository(inApps), new CustomWidgetDefinitionRepository());
            definitionRepository.Set(crafty);
            _ebidIntent = inApps["smartdesign.ebid"].InitialIntent;

            // The card's form, navigating through a navigation service that records the requests.
            var navigation = DslViewModelAddressDuplicateCheckTests.Fake<INavigationService>.Create();
            navigation.Fake.Answers["Navigate"] = args =>
            {
                _navigations.Add(args);
                return null;
            };
            _ownerForm = new FormViewModel(navigation.Instance, null, null, null, null, new ProgressTracker());

            _action = new AddressShowEbidInformationActionViewModel(_ownerForm, _address, session.Instance, null, null, null,
                null, null, null, definitionRepository);
        }

        [Fact]
        public void EbidAction_NeedsTheEbidLicenceAndThePrivilege()
        {
            // Licence without the privilege, and the privilege without the licence: hidden, and a tap does nothing.
            _licensedModules.Add(LicenseNames.EbidInsights);
            Assert.False(_action.Visibility);
            _action.ExecuteCommand.Execute(null);

            _licensedModules.Clear();
            _privileges.Add(PrivilegedOperations.AllowEbidInsight);
            Assert.False(_action.Visibility);
            _action.ExecuteCommand.Execute(null);
            Assert.Empty(_navigations);

            // Both: shown, and the tap opens the EBID app's initial intent with the address as the record.
            _licensedModules.Add(LicenseNames.EbidInsights);
            Assert.True(_action.Visibility);
            _action.ExecuteCommand.Execute(null);
            var navigation = Assert.Single(_navigations);
            Assert.NotNull(_ebidIntent);
            Assert.Same(_ownerForm, navigation[0]);
            Assert.Same(_ebidIntent, navigation[1]);

            // An address without an EBID number has nothing to show, even for a licensed user.
            _address[FieldNames.Address.EbidNumber].SetValue<string>(null);
            Assert.False(_action.Visibility);
        }
    }
}
