/*
 * Gw-backend variant of the standard-address provider. It only declares which fields it depends
 * on; the suggestion lists and display texts come from the base class.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;

using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{


    [SuggestionProvider(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
    public class AddressStandardAddressSuggestionProviderGw : AddressStandardAddressSuggestionProviderBase
    {


        /// <summary>
        /// A change to either of these fields lets the base class raise Changed, so the choice
        /// between the company list and the contact list is made again. The set is created once for
        /// each instance.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(new FieldName("GWISCOMPANY"), new FieldName("GWISCONTACT"));

        public AddressStandardAddressSuggestionProviderGw(IAppSpecificStrings appSpecificStrings) : base(appSpecificStrings)
        {
        }

    }
}
