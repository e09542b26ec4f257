/*
 * Declares a fluent builder for link-search navigation: intent, query, title, callback and
 * disabled creation are each set by a With method that returns the builder for chaining, and
 * BuildAsync yields the NavigationRequest.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public interface ILinkSearchNavigationBuilder
    {
        ILinkSearchNavigationBuilder WithLinkSearchIntent(IntentProperty linkSearchIntentProperty);

        ILinkSearchNavigationBuilder WithQuery(Query searchQuery);

        ILinkSearchNavigationBuilder WithCreationDisabled();

        ILinkSearchNavigationBuilder WithTitle(string title);

        ILinkSearchNavigationBuilder WithCallback(LinkSearchFormCallback linkSearchCallback);

        Task<NavigationRequest> BuildAsync();
    }
}
