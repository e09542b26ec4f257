/*
 * Builds view model pieces directly, without a running host, and checks what they produce: a vCard
 * parser given a hand-made address definition, a command handler factory that finds handler types
 * by command id, and a command action button wired to fakes. The parser tests build a fresh schema
 * per parser after setting the static FieldNames.ProductSpecificNamesRepository, which then stays
 * set for later tests in the process. The handler tests share CreateFactory, whose construct
 * factory fills every constructor argument with null. The button test swaps a command action for
 * an intent action.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Handler;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.Backend.Server.Configuration;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Parses vCard text into field values of an address definition that holds just the fields the
    /// assertions read.
    /// </summary>
    public class DslViewModelVCardParserTests
    {
        /// <summary>
        /// Each call makes a new definition repository with only the address type, then adds seven
        /// plain fields plus the branch field, so field definitions are not carried between tests.
        /// </summary>
        private static VCardParser CreateParser()
        {
            // The gW product names (the branch field is read by the parser through FieldNames).
            FieldNames.ProductSpecificNamesRepository = new GwProductSpecificNamesRepository();
            var repository = new ObjectTypeDefinitionRepository();
            repository.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.Address });
            var address = repository.ResolveByObjectTypeName(ObjectTypeNames.Address);
            address.AddField(new FieldDefinition("NAME", FieldType.String));
            address.AddField(new FieldDefinition("CHRISTIANNAME", FieldType.String));
            address.AddField(new FieldDefinition("COMPNAME", FieldType.String));
            address.AddField(new FieldDefinition("DEPARTMENT", FieldType.String));
            address.AddField(new FieldDefinition("PHONEFIELDSTR2", FieldType.String));
            address.AddField(new FieldDefinition("MAILFIELDSTR1", FieldType.String));
            address.AddField(new FieldDefinition("BIRTHDAY", FieldType.DateTime));
            address.AddField(new FieldDefinition(FieldNames.Address.Branch, FieldType.String) { PossibleValues = PossibleValues.Empty });
            return new VCardParser(repository, new VCardPreprocessor(), null);
        }

        [Fact]
        public async Task CardPropertiesLandInTheAddressFieldsByPositionAndType()
        {
            // N fills fields by position, family name then given name, while its empty additional
            // part and its prefix set nothing; ORG splits into company then department, and the
            // typed TEL and EMAIL lines go to one specific phone and one specific mail field.
            var card = await CreateParser().ParseVCardFromStringAsync(
                "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Muster;Erika;;Dr.;\r\nORG:Example GmbH;Sales\r\n" +
                "TEL;TYPE=CELL,VOICE:+49 170 1\r\nEMAIL;TYPE=WORK:erika@example.org\r\nBDAY:1980-02-29\r\n" +
                "X-COLOR:blue\r\nEND:VCARD\r\n");

            Assert.Equal("Muster", card.Fields["NAME"]);
            Assert.Equal("Erika", card.Fields["CHRISTIANNAME"]);
            Assert.Equal("Example GmbH", card.Fields["COMPNAME"]);
            Assert.Equal("Sales", card.Fields["DEPARTMENT"]);
            Assert.Equal("+49 170 1", card.Fields["PHONEFIELDSTR2"]);
            Assert.Equal("erika@example.org", card.Fields["MAILFIELDSTR1"]);
            // BDAY arrives as text and is stored as a DateTime; the value is a leap day, which is
            // valid only together with its year.
            Assert.Equal(new DateTime(1980, 2, 29), card.Fields["BIRTHDAY"]);
            // TITLE is not a field of this address definition, and unknown properties map to nothing.
            Assert.False(card.Fields.ContainsKey("TITLE"));
            // Seven entries, one per field asserted above: the prefix from N, the unknown X-COLOR
            // property and the unset branch add none.
            Assert.Equal(7, card.Fields.Count);
            // The card carries no image property, and the parser reports no profile image file.
            Assert.Null(card.ProfileImageFile);
        }

        [Fact]
        public async Task ANicknameLeavesTheNameAsTheNPropertyGaveIt()
        {
            // NICKNAME follows N, yet the name fields keep N's values; N here has only two parts,
            // and the missing trailing parts are no error.
            var card = await CreateParser().ParseVCardFromStringAsync(
                "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Muster;Erika\r\nNICKNAME:Eri\r\nEND:VCARD\r\n");

            Assert.Equal("Muster", card.Fields["NAME"]);
            Assert.Equal("Erika", card.Fields["CHRISTIANNAME"]);
        }

        [Fact]
        public async Task CardWithoutVersionIsRejected()
        {
            // Without a VERSION line the returned task faults with MalformedVCardException;
            // ThrowsAsync awaits it and requires that exact type.
            await Assert.ThrowsAsync<MalformedVCardException>(() =>
                CreateParser().ParseVCardFromStringAsync("BEGIN:VCARD\r\nN:Muster;Erika\r\nEND:VCARD\r\n"));
        }
    }

    /// <summary>
    /// Resolves command handlers from command definitions through a real CommandHandlerFactory and
    /// checks which type answers and what it reports when the execution context holds no form.
    /// </summary>
    public class DslViewModelCommandHandlerTests
    {
        /// <summary>
        /// Gives the assembly holding SaveChangesCommandHandler as the one app construct assembly
        /// and null for the four other assemblies; internal so the consistency tests can build
        /// their listener factory from it.
        /// </summary>
        internal class ViewModelAssemblyRepository : IAssemblyRepository
        {
            public Assembly CrossCoreAssembly => null;
            public Assembly CrossProductAssembly => null;
            public Assembly PlatformCoreAssembly => null;
            public Assembly PlatformProductAssembly => null;
            public Assembly[] AppConstructAssemblies => new[] { typeof(SaveChangesCommandHandler).Assembly };
        }

        /// <summary>Builds a handler with its services left null (the paths tested here reach none).</summary>
        private class NullServicesAppConstructFactory : IAppConstructFactory
        {
            public TAppConstruct Create<TAppConstruct, TAppConstructImplementation>() where TAppConstruct : class where TAppConstructImplementation : class, TAppConstruct
                => Create<TAppConstruct>(typeof(TAppConstructImplementation));

            /// <summary>
            /// Takes the first public constructor reflection reports and invokes it with one null
            /// per parameter, so a constructor that dereferences an argument fails the test, and a
            /// type without a public constructor makes First throw.
            /// </summary>
            public TAppConstruct Create<TAppConstruct>(Type appConstructImplementationType) where TAppConstruct : class
            {
                var constructor = appConstructImplementationType.GetConstructors().First();
                return (TAppConstruct)constructor.Invoke(new object[constructor.GetParameters().Length]);
            }

            /// <summary>
            /// Creating with a parameter throws NotSupportedException, failing any test that
            /// reaches it.
            /// </summary>
            public TAppConstruct Create<TAppConstruct, TAppConstructImplementation, TParam>(TParam parameter) where TAppConstruct : class where TAppConstructImplementation : class, TAppConstruct
                => throw new NotSupportedException();
        }

        private static ICommandHandlerFactory CreateFactory()
        {
            var resolver = new AppConstructTypeResolver(new ViewModelAssemblyRepository(), new GwServerConfiguration());
            return new CommandHandlerFactory(resolver, new NullServicesAppConstructFactory(), null, null, null);
        }

        [Fact]
        public async Task SaveCommandIsHandledBySaveChangesAndRefusesWithoutAFormInEditMode()
        {
            // EmptyCommandExecutionContext.Default carries no form, which is the case under test.
            var handler = CreateFactory().Create(new CommandDefinition("smartdesign.base", "smartdesign.base.save"), EmptyCommandExecutionContext.Default);

            Assert.IsType<SaveChangesCommandHandler>(handler);
            Assert.Equal(CommandCanExecuteState.NotExecutable, handler.CanExecute());
            // Assert.Same requires the shared CommandResult.Failure instance itself, not merely an
            // equal failure result.
            Assert.Same(CommandResult.Failure, await handler.ExecuteAsync());
        }

        [Fact]
        public void DuplicateDialogSaveCommandHasOneHandlerThatNeedsADismissableForm()
        {
            // The id the address duplicate check puts on its dialog's save button.
            var handler = CreateFactory().Create(new CommandDefinition("dorvalin.internal", "dorvalin.internal.save_address_duplicate"), EmptyCommandExecutionContext.Default);

            Assert.NotNull(handler);
            // The handler is matched by type name only, so renaming that class breaks this test.
            Assert.Equal("AddressDuplicateCheckSaveCommandHandler", handler.GetType().Name);
            Assert.Equal(CommandCanExecuteState.NotExecutable, handler.CanExecute());
        }
    }

    /// <summary>
    /// The command action button as a field group shows it (CommandActionButtonViewModel): actions set again without any
    /// command hide the button instead of keeping the command of the handler they replaced and unloaded.
    /// </summary>
    public class DslViewModelCommandActionButtonTests
    {
        [Fact]
        public void ActionsWithoutACommandHideTheButtonOfTheReplacedHandler()
        {
            // SetDefinitions is looked up as a non-public instance method of the interface and
            // invoked by reflection to register one definition under the key save.
            var definitions = new CommandDefinitionRepository();
            typeof(ICommandDefinitionRepository).GetMethod("SetDefinitions", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(definitions, new object[] { new System.Collections.Generic.Dictionary<string, CommandDefinition> { ["save"] = new CommandDefinition(null, "save") } });
            // Fake returns the instance and a recorder whose Answers map member names to results,
            // event accessors as add_ and remove_ and property getters as get_; Calls lists the
            // member names invoked.
            var (handler, handlerFake) = DslViewModelAddressDuplicateCheckTests.Fake<DorvaLin.Core.Framework.Command.Handler.ICommandHandler>.Create();
            handlerFake.Answers["CanExecute"] = args => CommandCanExecuteState.Executable;
            handlerFake.Answers["add_CanExecuteChanged"] = args => null;
            handlerFake.Answers["remove_CanExecuteChanged"] = args => null;
            handlerFake.Answers["Unload"] = args => null;
            handlerFake.Answers["get_Definition"] = args => new CommandDefinition(null, "save");
            var (handlers, handlersFake) = DslViewModelAddressDuplicateCheckTests.Fake<ICommandHandlerFactory>.Create();
            // Every Create call returns the same handler, so the Unload recorded below belongs to
            // it.
            handlersFake.Answers["Create"] = args => handler;
            var button = new DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action.CommandActionButtonViewModel(null, handlers, null, definitions, null);
            var context = new FormCommandExecutionContext(null, null);

            // With a command action whose handler answers Executable, the button shows.
            button.SetActions(new DorvaLin.Core.DSL.Model.Widget.Property.ActionProperty[] { new DorvaLin.Core.DSL.Model.Widget.Property.CommandProperty("save") }, context);
            Assert.True(button.Visible);

            button.SetActions(new DorvaLin.Core.DSL.Model.Widget.Property.ActionProperty[] { new DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty("open") }, context);
            // Replacing the actions with an intent alone unloads the old handler, hides the button
            // and clears its command.
            Assert.Contains("Unload", handlerFake.Calls);
            Assert.False(button.Visible);
            Assert.Null(button.Command);
        }
    }
}
