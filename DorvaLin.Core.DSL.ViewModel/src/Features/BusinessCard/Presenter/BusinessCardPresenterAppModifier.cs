/*
 * Turns on the business card presenter when the PresentBusinessCard feature is available and the
 * loaded in-app definitions contain the business card app under the key
 * "smartdesign.mybusinesscard". It makes that app standalone and opens it on the presenter form's
 * intent. It adds the app to the app network directly after the address app, or at the end of the
 * root group if there is no address app. Finally it registers the presenter form under the same
 * intent id, so the app's initial intent can be resolved to that form.
 */
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using DorvaLin.Core.Framework.Form.Custom;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Presenter
{
    [DefinitionModifier]
    public class BusinessCardPresenterAppModifier : DefinitionModifierBase
    {
        private readonly ICustomFormNavigationTargetRegistry _customFormNavigationTargetRegistry;
        private readonly IFeatureSet _featureSet;

        public BusinessCardPresenterAppModifier(ICustomFormNavigationTargetRegistry customFormNavigationTargetRegistry, IFeatureSet featureSet)
        {
            _customFormNavigationTargetRegistry = customFormNavigationTargetRegistry;
            _featureSet = featureSet;
        }

        /// <summary>
        /// If the feature is off or the app key is missing, the method returns early. Nothing is
        /// changed, no network item is added and no form is registered.
        /// </summary>
        public override void OnAppDefinitionsLoaded(Model.InApp.ICraftyAppDefinitions craftyAppDefinitions)
        {
            if (!_featureSet.PresentBusinessCard.IsAvailable)
            {
                return;
            }

            if (!craftyAppDefinitions.InApps.TryGetValue("smartdesign.mybusinesscard", out Model.InApp.InAppDefinition businessCardApp))
            {
                return;
            }

            businessCardApp.Standalone = true;
            businessCardApp.InitialIntent = new Model.Widget.Property.IntentProperty(BusinessCardPresenterCustomFormContent.Intent.Id);

            var appNetwork = craftyAppDefinitions.AppNetwork;
            // The network item copies the app's Id, so the network entry and the in-app definition
            // share one identifier.
            var businessCardAppItem = new Model.InApp.Network.AppNetworkAppItemDefinition
            {
                DisplayName = (string) businessCardApp.Name,
                Id = businessCardApp.Id
            };
            InsertIntoAppNetwork(appNetwork, businessCardAppItem);

            // The form is registered under the same intent id that was set as InitialIntent above,
            // which ties the two together.
            _customFormNavigationTargetRegistry.Register<BusinessCardPresenterCustomFormContent>(BusinessCardPresenterCustomFormContent.Intent.Id);
        }

        private void InsertIntoAppNetwork(Model.InApp.Network.AppNetworkDefinition appNetwork, Model.InApp.Network.AppNetworkItemDefinition app)
        {
            // Searches depth first: direct app children of a group win over anything nested. Child
            // groups are searched in list order, and the first hit is returned.
            Model.InApp.Network.AppNetworkAppItemDefinition FindAddressApp(Model.InApp.Network.AppNetworkGroupItemDefinition parent)
            {
                // With the children [groupA, address], the address item is returned here without
                // looking inside groupA.
                var addressAppItem = parent.Children.OfType<Model.InApp.Network.AppNetworkAppItemDefinition>().FirstOrDefault(appItem => appItem.Id == "smartdesign.address");
                if (addressAppItem != null)
                {
                    return addressAppItem;
                }

                // The local function calls itself on each child group, and NotNull is applied to
                // the results. FirstOrDefault then returns null when no group holds the address
                // app.
                var groupChildren = parent.Children.OfType<Model.InApp.Network.AppNetworkGroupItemDefinition>().Select(FindAddressApp).NotNull();

                return groupChildren.FirstOrDefault();
            }

            var insertAddressAppItem = FindAddressApp(appNetwork.Root);
            if (insertAddressAppItem == null)
            {
                appNetwork.Root.Children.Add(app);
            }
            else
            {
                var parent = insertAddressAppItem.ParentGroup;
                // Inserts right after the address item inside its ParentGroup, so the new app
                // becomes its next sibling.
                parent.Children.Insert(parent.Children.IndexOf(insertAddressAppItem) + 1, app);
            }
        }
    }
}
