using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using Xunit;
using Fake = DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// 010's SearchListView binds the search field's HasActiveOrEmptySearch (the spacer under the search box): a search
    /// started on the list's context item must reach that binding.
    /// </summary>
    public class DslViewModelSearchFieldTests
    {
        /// <summary>
        /// The records' mass data item with its search criteria set as its searches set them, without the load.
        /// </summary>
        private sealed class SearchedItem : DataObjectMassDataContextItem
        {
            public SearchedItem() : base(null, null, null, null, null, null, null)
            {
            }

            public void SearchFor(string searchTerm) => SetSearchCriteria(searchTerm, null);
        }

        [Fact]
        public async Task ASearchOnTheContextItemTellsTheBindingOfHasActiveOrEmptySearch()
        {
            var item = new SearchedItem();
            var context = Fake.Fake<IContext>.Create();
            context.Fake.Answers["TryGetPrimary"] = args => { args[0] = item; return true; };
            var form = new FormViewModel(null, null, null, new ImmediateDispatcher(), null, new ProgressTracker());
            ((IFormViewModel) form).Initialize(null, new FormNavigationSource(null, null, new FormParameters()));

            // Set up as SearchListViewModel sets it up for a list that shows nothing on an empty search.
            var field = new SearchFieldViewModel(null, null, null) { EmptySearchDisabled = true };
            field.Initialize(new SearchFieldWidgetDefinition(), form);
            await field.LoadInitialAsync(context.Instance);
            await field.ApplyContext(context.Instance);
            var changed = new List<string>();
            field.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);
            Assert.False(field.HasActiveOrEmptySearch);

            item.SearchFor("anna");

            Assert.True(field.HasActiveOrEmptySearch);
            Assert.Contains(nameof(SearchFieldViewModel.HasActiveOrEmptySearch), changed);
        }
    }

    /// <summary>
    /// The parent search of a task's Parents list finds the active addresses that hold the term: 010's
    /// SearchFieldView binds its search box to the search field view model through "SearchBoxControlWidget", behind the licence check.
    /// </summary>
    public class AndroidSearchFieldTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public AndroidSearchFieldTests(CrmServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void TheParentSearchFindsTheAddressesHoldingTheTerm()
        {
            var data = Directory.CreateTempSubdirectory("gw-search28-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                AndroidGwStartTests.Shows(host, output, "link gw-mobile://type/TASK/C3000000000000000000000000000002", "Mira Wagner München  #itemMainText");
                AndroidGwStartTests.Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                AndroidGwStartTests.Shows(host, output, "tap Edit", "Mira Wagner München");
                // The placeholder is the search field view model's: only the binding gives it to the box.
                AndroidGwStartTests.Shows(host, output, "tap Mira Wagner München", "[field #searchEditText] (Search placeholder)");
                AndroidGwStartTests.Shows(host, output, "type #searchEditText Hoff", "[field #searchEditText] Hoff");
                AndroidGwStartTests.Shows(host, output, "search #searchEditText", "Hoffmann  #itemMainText", "Hoffmann Bau GmbH  #itemSecondaryText");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
