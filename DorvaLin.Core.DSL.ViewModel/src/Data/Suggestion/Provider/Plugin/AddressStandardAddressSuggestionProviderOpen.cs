/*
 * Supplies display names for standard address types on the Open backend from the session's address
 * settings, and falls back to the base class when no setting matches. GetDisplayValue tries a key
 * in the current UI language first, then one in English. The provider lists ISORGANISATION as its
 * only dependent field.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
   [SuggestionProvider(Backend = XrmBackend.Open)]
   public class AddressStandardAddressSuggestionProviderOpen : AddressStandardAddressSuggestionProviderBase
   {
      private readonly ISession _session;
      private readonly IApplicationStates _applicationStates;

      public override DependentDataReferences Dependencies { get; } =
         DependentDataReferences.WithFields((FieldName) "ISORGANISATION");

      public AddressStandardAddressSuggestionProviderOpen(IAppSpecificStrings appSpecificStrings, ISession session, IApplicationStates applicationStates) : base(appSpecificStrings)
      {
         _session = session;
         _applicationStates = applicationStates;
      }

      protected override string GetDisplayValue(int index)
      {
         // With no type-name dictionary configured, the base display value is used.
         if (_session.Settings.Address.TypeNames == null)
            return base.GetDisplayValue(index);

         string typeName;
         // Keys are one-based with an upper-case language suffix: index 0 with language "de" looks
         // up ADDRESSTYPENAME1_DE.
         if (_session.Settings.Address.TypeNames.TryGetValue(
            string.Format("ADDRESSTYPENAME{0}_{1}", index + 1, _applicationStates.Language.Value.ToUpperInvariant()),
            out typeName))
         {
            return typeName;
         }

         string typeNameUsingEnglish;
         // English fallback, e.g. ADDRESSTYPENAME1_EN for index 0.
         if (_session.Settings.Address.TypeNames.TryGetValue(string.Format("ADDRESSTYPENAME{0}_EN", index + 1),
            out typeNameUsingEnglish))
         {
            return typeNameUsingEnglish;
         }
         return base.GetDisplayValue(index);
      }
   }
}
