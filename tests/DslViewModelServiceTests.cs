using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The address duplicate check (AddressDuplicateCheckHandler) against a backend that answers the
    /// candidate query, with records built by the real CoreDataObjectFactory.
    /// </summary>
    public class DslViewModelAddressDuplicateCheckTests
    {
        /// <summary>
        /// Answers interface calls by method name; anything not listed fails the test.
        /// </summary>
        public class Fake<T> : DispatchProxy where T : class
        {
            /// <summary>
            /// Answers are keyed by method name only, so every overload of a name shares one
            /// answer. Property getters and event subscriptions are reached through their accessor
            /// names, such as get_Settings or add_DataObjectFavoriteChanged.
            /// </summary>
            public Dictionary<string, Func<object[], object>> Answers { get; } = new Dictionary<string, Func<object[], object>>();
            /// <summary>
            /// Every invoked name is recorded in call order before the answer is looked up, so a
            /// call that ends in the exception below is still listed.
            /// </summary>
            public List<string> Calls { get; } = new List<string>();

            /// <summary>
            /// Returns the same object twice: typed as T for the code under test, and cast to
            /// Fake&lt;T&gt; so the test can set Answers and read Calls. The cast goes through
            /// object because DispatchProxy.Create returns an instance of the proxy class typed as
            /// T.
            /// </summary>
            public static (T Instance, Fake<T> Fake) Create()
            {
                var instance = DispatchProxy.Create<T, Fake<T>>();
                return (instance, (Fake<T>) (object) instance);
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add(targetMethod.Name);
                if (Answers.TryGetValue(targetMethod.Name, out var answer))
                {
                    return answer(args);
                }
                // An unlisted method fails loudly instead of returning a default, so any
                // dependency call a test did not plan for shows up as an error.
                throw new InvalidOperationException("Unexpected call " + typeof(T).Name + "." + targetMethod.Name);
            }
        }

        private readonly Fake<LorleRix.Backend.IBackend> _backend;
        private readonly Fake<INavigationDecisionService> _navigationDecision;
        private readonly Fake<INavigationService> _navigation;
        private readonly AddressDuplicateCheckHandler _handler;
        private readonly IFormViewModel _sourceForm;
        private readonly ICoreDataObject _address;
        /// <summary>
        /// Set each time the handler asks for a navigation request, so after a second check it
        /// holds the newest dialog's options.
        /// </summary>
        private INavigationOptions _dialogOptions;

        public DslViewModelAddressDuplicateCheckTests()
        {
            // This is static state, so it is shared by every test in the run, and it is assigned
            // before any FieldNames member is used below.
            FieldNames.ProductSpecificNamesRepository = new GwProductSpecificNamesRepository();
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            var addressDefinition = definitions.ResolveByObjectTypeName("ADDRESS");
            // String fields that the candidate rows fill: full name, company, and the first
            // e-mail, zip and town slots.
            foreach (var fieldName in new[] { FieldNames.Address.FullName, FieldNames.Address.CompanyName, FieldNames.Address.Email.Index(1),
                         FieldNames.Address.Zip.Index(1), FieldNames.Address.Town.Index(1) })
            {
                addressDefinition.AddField(new FieldDefinition(fieldName, FieldType.String) { Right = FieldRight.Full, IsDatabaseField = true });
            }
            // The two standard-index fields are integers; Candidate sets them to pick which e-mail
            // and address slot is the standard one.
            foreach (var fieldName in new[] { FieldNames.Address.StandardEmailIndex, FieldNames.Address.StandardAddressIndex })
            {
                addressDefinition.AddField(new FieldDefinition(fieldName, FieldType.Integer) { Right = FieldRight.Full, IsDatabaseField = true });
            }
            var factory = TestRecords.Factory(definitions);

            var backend = Fake<LorleRix.Backend.IBackend>.Create();
            _backend = backend.Fake;
            var navigationDecision = Fake<INavigationDecisionService>.Create();
            _navigationDecision = navigationDecision.Fake;
            // The third argument carries the dialog's form parameters, which DismissAsync later
            // uses to close the dialog; the returned request is null.
            _navigationDecision.Answers["CreateNavigationRequestFromTransition"] = args =>
            {
                _dialogOptions = (INavigationOptions) args[2];
                return null;
            };
            var navigation = Fake<INavigationService>.Create();
            _navigation = navigation.Fake;
            // Navigate returns at once and opens nothing, so a check that reaches the dialog stays
            // pending until a test dismisses it.
            _navigation.Answers["Navigate"] = args => null;

            // The form the check starts from only lends its progress tracker; nothing else of it is reached.
            _sourceForm = new FormViewModel(null, null, null, null, null, new ProgressTracker());

            // The address being checked: an existing record (it has a GGUID), so the dialog offers no save.
            var stored = new DataObject((ObjectTypeName) "ADDRESS");
            stored.SetField(FieldNames.Gguid, "0x0123456789ABCDEF0123456789ABCDEF");
            definitions.TryGetObjectType("ADDRESS", out ObjectType addressType);
            // Wraps the stored row in a core data object of the configured ADDRESS type, which is
            // the form the handler checks.
            _address = factory.Create(stored, addressType);

            _handler = new AddressDuplicateCheckHandler(backend.Instance, navigationDecision.Instance, navigation.Instance, factory, definitions);
        }

        /// <summary>
        /// Builds a backend row with only the first e-mail and the first address slot filled, with
        /// both standard indexes pointing at those slots.
        /// </summary>
        private static DataObject Candidate(string fullName, string company, string email, string zip, string town)
        {
            var candidate = new DataObject((ObjectTypeName) "ADDRESS");
            candidate.SetField(FieldNames.Address.FullName, fullName);
            candidate.SetField(FieldNames.Address.CompanyName, company);
            candidate.SetField(FieldNames.Address.StandardEmailIndex, 1);
            candidate.SetField(FieldNames.Address.Email.Index(1), email);
            // The stored standard address index is 0-based: 0 selects ZIP1/TOWN1.
            candidate.SetField(FieldNames.Address.StandardAddressIndex, 0);
            candidate.SetField(FieldNames.Address.Zip.Index(1), zip);
            candidate.SetField(FieldNames.Address.Town.Index(1), town);
            return candidate;
        }

        /// <summary>
        /// FormDismissedEvent is created through its non-public constructor with a null first
        /// argument and the given result. Executing it on the dialog's form parameters stands in
        /// for the user closing the dialog.
        /// </summary>
        private static Task DismissAsync(INavigationOptions options, ModalFormResult result)
        {
            var dismissed = (FormDismissedEvent) Activator.CreateInstance(typeof(FormDismissedEvent),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null, result }, null);
            return options.FormParameters.ExecuteEventAsync(dismissed);
        }

        [Fact]
        public async Task WithoutCandidatesNoDialogOpensAndABackendFailureBecomesADuplicateCheckError()
        {
            // An empty candidate list must complete the check without any Navigate call.
            _backend.Answers["GetDuplicatedAddressCandidates"] = args => Task.FromResult(new DataObjectList());

            var result = await _handler.AutomaticCheck(_address, _sourceForm);

            Assert.Equal(DuplicateCheckResultType.NoDuplicatesFound, result.Type);
            Assert.Empty(_navigation.Calls);

            // A lost connection surfaces as NoConnectionException; the handler must turn it into a
            // DuplicateCheckException that carries a message for the user.
            _backend.Answers["GetDuplicatedAddressCandidates"] = args => Task.FromException<DataObjectList>(new NoConnectionException(new Exception("offline")));

            var error = await Assert.ThrowsAsync<DuplicateCheckException>(() => _handler.ManualCheck(_address, _sourceForm));
            Assert.False(string.IsNullOrEmpty(error.DisplayMessage));
            Assert.Empty(_navigation.Calls);
        }

        [Fact]
        public async Task CandidatesOpenTheDialogAndTheUsersChoiceBecomesTheResult()
        {
            var candidate = Candidate("Erika Muster", "Muster GmbH", "erika@muster.example", "53111", "Bonn");
            _backend.Answers["GetDuplicatedAddressCandidates"] = args => Task.FromResult(new DataObjectList(candidate));

            // Not awaited, because the check now waits for the dialog's result.
            var pending = _handler.ManualCheck(_address, _sourceForm);

            // Navigate has already been called synchronously before the first await of the pending
            // task.
            Assert.Equal(new[] { "Navigate" }, _navigation.Calls);
            Assert.False(pending.IsCompleted);
            // The dialog lists each candidate by name and company, then e-mail, zip and town of its standard address.
            Assert.Equal("Erika Muster, Muster GmbH", candidate.GetField<string>("DUPLICATECHECK_CAPTION"));
            Assert.Equal("erika@muster.example, 53111, Bonn", candidate.GetField<string>("DUPLICATECHECK_DESCRIPTION"));

            // Closing the dialog with "save anyway" (positive, no record chosen) ignores the duplicate.
            await DismissAsync(_dialogOptions, new ModalFormResult(ModalFormResultType.Positive));
            Assert.Equal(DuplicateCheckResultType.DuplicateIgnored, (await pending).Type);

            // Closing it any other way cancels.
            pending = _handler.ManualCheck(_address, _sourceForm);
            await DismissAsync(_dialogOptions, new ModalFormResult(ModalFormResultType.Negative));
            var cancelled = await pending;
            Assert.Equal(DuplicateCheckResultType.Cancelled, cancelled.Type);
            Assert.Null(cancelled.SelectedCoreDataObject);
        }
    }
}
