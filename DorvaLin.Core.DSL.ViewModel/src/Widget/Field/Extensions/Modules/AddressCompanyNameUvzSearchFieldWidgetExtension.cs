/*
 * Gives the company name field of Address objects an address search dropdown, but only when the
 * session setting is on and the server reports the endpoints available. All of the work happens in
 * the constructor; the attach and detach hooks do nothing.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns.Modules;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.Modules
{
    public class AddressCompanyNameUvzSearchFieldWidgetExtension : IFieldWidgetExtension
    {
        /// <summary>
        /// The factory calls this before constructing, so the constructor runs only for the Address
        /// company name field.
        /// </summary>
        public static bool SupportsField(Model.Data.IObjectTypeDefinition objectTypeDefinition, Model.Data.IFieldDefinition fieldDefinition)
        {
            return objectTypeDefinition.ObjectType.Name == ObjectTypeNames.Address &&
                   fieldDefinition.FieldName == FieldNames.Address.CompanyName;
        }

        public AddressCompanyNameUvzSearchFieldWidgetExtension(IServerFeatureSet serverFeatureSet,
                                                               ISession session,
                                                               IBackend backend,
                                                               IMainThreadDispatcher mainThreadDispatcher,
                                                               IDelayedExecutorFactory delayedExecutorFactory,
                                                               IWindowManager windowManager,
                                                               ICountryRepository countryRepository,
                                                               FieldWidgetExtensionParameters parameters)
        {
            // When any guard fails the extension is still created but leaves the field untouched;
            // a view model without a value editor has no slot for a dropdown.
            if (!session.Settings.General.UvzEnabled ||
                !serverFeatureSet.UvzEndpoints.IsAvailable ||
                !(parameters.FieldViewModel is IFieldWithValueEditorViewModel fieldWithValueEditor))
            {
                return;
            }

            // Replaces whatever dropdown the editor already had, passing the injected services
            // straight on to the dropdown view model.
            fieldWithValueEditor.Dropdown = new AddressUvzSearchDropdownViewModel(mainThreadDispatcher, delayedExecutorFactory, backend, windowManager, countryRepository);
        }

        /// <summary>
        /// Left empty because the setup does not depend on which data object the field is bound to.
        /// </summary>
        public void OnFieldAttached(ICoreDataObject coreDataObject)
        {
        }

        public void OnFieldDetached()
        {
        }
    }
}
