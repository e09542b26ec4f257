/*
 * Builds the widget extensions for one field. It walks a fixed list of registrations, each pairing
 * an extension type with a static support check, and constructs through the injected app construct
 * factory every extension whose check accepts the object type and field definition. One parameters
 * value is built lazily and handed to every matching extension. An extension whose construction
 * throws is skipped, so a field gets only the extensions that both match and construct. Results
 * come from an iterator, so nothing is checked or built until the caller enumerates them.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.Modules;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions
{
    public class FieldWidgetExtensionFactory : IFieldWidgetExtensionFactory
    {
        private readonly IAppConstructFactory _appConstructFactory;
        /// <summary>
        /// The array order is the order in which extensions are checked and yielded, and each entry
        /// takes its support delegate from the static SupportsField method of the same type.
        /// </summary>
        private readonly IFieldWidgetExtensionRegistration[] _registrations =
        {
            new FieldWidgetExtensionRegistration<AddressCompanyNameUvzSearchFieldWidgetExtension>(AddressCompanyNameUvzSearchFieldWidgetExtension.SupportsField),
            new FieldWidgetExtensionRegistration<AddressPhoneNumberFormatFieldWidgetExtension>(AddressPhoneNumberFormatFieldWidgetExtension.SupportsField),
            new FieldWidgetExtensionRegistration<AppointmentGroupFieldWidgetExtension>(AppointmentGroupFieldWidgetExtension.SupportsField),
            new FieldWidgetExtensionRegistration<AutoNumberFieldWidgetExtension>(AutoNumberFieldWidgetExtension.SupportsField),
            new FieldWidgetExtensionRegistration<LinkFieldWidgetExtension>(LinkFieldWidgetExtension.SupportsField),
            new FieldWidgetExtensionRegistration<TimeRecordChargeDurationFieldWidgetExtension>(TimeRecordChargeDurationFieldWidgetExtension.SupportsField)
        };

        public FieldWidgetExtensionFactory(IAppConstructFactory appConstructFactory)
        {
            _appConstructFactory = appConstructFactory;
        }

        public IEnumerable<IFieldWidgetExtension> Create(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition, IExtensibleFieldViewModel extensibleFieldViewModel)
        {
            // Nullable so the parameters are created only once a registration matches; a field
            // with no match allocates none.
            FieldWidgetExtensionParameters? parameters = null;
            foreach (var registration in _registrations)
            {
                if (!registration.SupportsField(objectTypeDefinition, fieldDefinition))
                {
                    continue;
                }

                // The same value is reused for every later match instead of being rebuilt per
                // extension.
                parameters = parameters ?? new FieldWidgetExtensionParameters(extensibleFieldViewModel, objectTypeDefinition, fieldDefinition);

                var fieldWidgetExtension = registration.Create(_appConstructFactory, parameters.Value);
                // A null here means construction failed, so that extension is dropped and the
                // remaining registrations are still tried.
                if (fieldWidgetExtension != null)
                {
                    yield return fieldWidgetExtension;
                }
            }
        }

        /// <summary>
        /// Matches the signature of the extensions' static SupportsField methods, so those method
        /// groups can be passed straight into a registration.
        /// </summary>
        private delegate bool FieldWidgetExtensionSupported(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition);

        /// <summary>
        /// Non-generic view that lets registrations for different extension types sit in one array.
        /// </summary>
        private interface IFieldWidgetExtensionRegistration
        {
            bool SupportsField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition);
            IFieldWidgetExtension Create(IAppConstructFactory appConstructFactory, FieldWidgetExtensionParameters parameters);
        }

        /// <summary>
        /// Carries the concrete extension type to the construct factory while exposing only the
        /// interface to the loop.
        /// </summary>
        private class FieldWidgetExtensionRegistration<TExtension> : IFieldWidgetExtensionRegistration where TExtension : class, IFieldWidgetExtension
        {
            private readonly FieldWidgetExtensionSupported _supportedFunc;

            public FieldWidgetExtensionRegistration(FieldWidgetExtensionSupported supportedFunc)
            {
                _supportedFunc = supportedFunc;
            }

            public bool SupportsField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
            {
                return _supportedFunc(objectTypeDefinition, fieldDefinition);
            }

            public IFieldWidgetExtension Create(IAppConstructFactory appConstructFactory, FieldWidgetExtensionParameters parameters)
            {
                // Any exception during construction, including one thrown from the extension's own
                // constructor, becomes a null result instead of ending the enumeration.
                try
                {
                    // Requests TExtension exposed as IFieldWidgetExtension, with the parameters
                    // value as the one argument supplied here.
                    return appConstructFactory.Create<IFieldWidgetExtension, TExtension, FieldWidgetExtensionParameters>(parameters);
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
