/*
 * Builds the view model for a field widget in a form. It finds the data object's type in the
 * context, looks up that type's definition (or a fallback built from the type name) and the field
 * definition by name. It then picks a concrete view model class from the widget kind, the field
 * and the form state, and creates it through the app-construct factory. In edit mode it also
 * registers field extensions on the result. Create returns null when the field reference, the
 * context item, the type definition, the field definition or a matching view model class is
 * missing.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Field;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    using Extensions;
    using LorleRix.DomainEntity;
    using ObjectType = Model.Data.ObjectType;

    public class FieldWidgetViewModelFactory : Framework.Widget.Field.IFieldWidgetViewModelFactory
    {
        /// <summary>
        /// Creates the chosen view model class, so every instance this factory returns comes from
        /// here.
        /// </summary>
        private readonly IAppConstructFactory _appConstructFactory;
        /// <summary>
        /// Gives the object type definitions and, when a type is not registered, a fallback
        /// definition built from its name.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        /// <summary>
        /// Tells whether a suggestion provider exists for an object type name and field, which
        /// sends the widget toward a suggested view model.
        /// </summary>
        private readonly ISuggestionProviderRepository _suggestionProviderRepository;
        // Dependency
        private readonly IFieldWidgetExtensionFactory _fieldWidgetExtensionFactory;

        public FieldWidgetViewModelFactory
        (
            IAppConstructFactory appConstructFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ISuggestionProviderRepository suggestionProviderRepository,
            IFieldWidgetExtensionFactory fieldWidgetExtensionFactory
        )
        {
            _appConstructFactory = appConstructFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _suggestionProviderRepository = suggestionProviderRepository;
            _fieldWidgetExtensionFactory = fieldWidgetExtensionFactory;
        }

        /// <summary>
        /// The result is null if the widget has no field reference, if the field cannot be
        /// resolved, or if ConstructField has no view model for it. Extensions are added only in
        /// edit mode, and only when the created view model implements IExtensibleFieldViewModel.
        /// </summary>
        public WidgetViewModel? Create
        (
            IFieldWidgetDefinition fieldWidgetDefinition,
            FormState formState,
            IContext context
        )
        {
            var fieldProperty = fieldWidgetDefinition.Ref;
            if (fieldProperty == null)
            {
                return null;
            }

            // A true result sets both out values to non-null, which is why they are dereferenced
            // with ! below.
            if (!TryGetFieldParameters(fieldProperty, context, out var objectTypeDefinition, out var fieldDefinition))
            {
                return null;
            }

            // A null view model fails the pattern match below, so Create returns null without
            // registering extensions.
            var fieldViewModel = ConstructField(fieldWidgetDefinition, objectTypeDefinition!.ObjectType, fieldDefinition!, formState);

            if (formState == FormState.Edit)
            {
                if (fieldViewModel is IExtensibleFieldViewModel extensibleFieldViewModel)
                {
                    RegisterFieldExtensions(extensibleFieldViewModel, objectTypeDefinition, fieldDefinition!);
                }
            }

            return fieldViewModel;
        }

        /// <summary>
        /// Resolves data object type, then type definition, then field definition by name. Both
        /// outputs are reset to null first, so any false return leaves them null.
        /// </summary>
        private bool TryGetFieldParameters
        (
            FieldProperty fieldProperty,
            IContext context,
            out IObjectTypeDefinition? objectTypeDefinition,
            out FieldDefinition? fieldDefinition
        )
        {
            objectTypeDefinition = null;
            fieldDefinition = null;

            var objectType = GetObjectTypeOfField(fieldProperty, context);
            if (objectType == null)
            {
                return false;
            }

            objectTypeDefinition = GetObjectTypeDefinition(objectType);
            if (objectTypeDefinition == null)
            {
                return false;
            }

            // A dictionary entry whose value is null counts as missing, just like an absent key.
            if (!objectTypeDefinition.Fields.TryGetValue(fieldProperty.Name, out fieldDefinition) || fieldDefinition == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A non-empty ContextItemName selects that named context item; an empty or null one
        /// selects the context's primary item. Either way the item must implement
        /// IContextItemWithDataObject, or the result is null.
        /// </summary>
        private ObjectType? GetObjectTypeOfField(FieldProperty fieldProperty, IContext context)
        {
            // Retrieve data object
            if
            (
                !(!string.IsNullOrEmpty(fieldProperty.ContextItemName)
                    ? context.TryGet<IContextItemWithDataObject>(fieldProperty.ContextItemName, out var contextItemWithDataObject)
                    : context.TryGetPrimary<IContextItemWithDataObject>(out contextItemWithDataObject)
                )
            )
            {
                return null;
            }

            return contextItemWithDataObject!.ObjectType;
        }

        private IObjectTypeDefinition? GetObjectTypeDefinition(ObjectType? objectType)
        {
            if (objectType == null)
            {
                return null;
            }

            // With no registered definition, a fallback built from objectType.Name is used, so a
            // field can still be resolved for an unregistered type.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition))
            {
                objectTypeDefinition = _objectTypeDefinitionRepository.CreateFallbackObjectTypeDefinition(objectType.Name);
            }

            return objectTypeDefinition;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first match wins: open-link and link widgets, user
        /// fields, suggestions in edit mode, the specific widget kinds, suggestions in other modes,
        /// duration fields, and finally the field type. A field type not listed returns null.
        /// </summary>
        private FieldViewModel? ConstructField
        (
            IFieldWidgetDefinition fieldWidgetDefinition,
            ObjectType objectType,
            IFieldDefinition fieldDefinition,
            FormState formState
        )
        {
            switch (fieldWidgetDefinition)
            {
                case OpenLinkButtonDefinition _:
                    return ConstructFieldViewModel<OpenLinkButtonViewModel>();

                case LinkFieldWidgetDefinition _:
                    return ConstructFieldViewModel<LinkFieldViewModel>();

                default:
                {
                    // The delegating definition, when present, decides the user, duration and
                    // field-type checks, while the suggestion check below still uses the original
                    // definition.
                    var concreteFieldDefinition = fieldDefinition.DelegatingFieldDefinition ?? fieldDefinition;

                    if (concreteFieldDefinition.IsUserField())
                    {
                        return ConstructFieldViewModel<UserFieldViewModel>();
                    }

                    // If true, might use suggested field view model
                    var hasSuggestion =
                        _suggestionProviderRepository.HasSuggestionProvider(objectType.Name, fieldDefinition) ||
                        fieldWidgetDefinition.Suggestions != null;

                    // In edit mode a suggestion outranks the phone, slider, mail, text, URL and
                    // tree widgets. In other modes those widgets win, and the suggestion is only
                    // considered after them.
                    if (hasSuggestion && (formState == FormState.Edit))
                    {
                        return ConstructFieldViewModel<Suggestion.SuggestedFieldViewModel>();
                    }

                    switch (fieldWidgetDefinition)
                    {
                        case PhoneFieldWidgetDefinition _:
                            // Phone widgets are edited as plain strings and shown with the phone
                            // view model otherwise.
                            return formState == FormState.Edit
                                ? ConstructFieldViewModel<StringFieldViewModel>()
                                : ConstructFieldViewModel<PhoneFieldViewModel>();

                        case SliderFieldWidgetDefinition _:
                            return ConstructFieldViewModel<Slider.SliderFieldViewModel>();

                        case MailFieldWidgetDefinition _:
                            return ConstructFieldViewModel<MailFieldViewModel>();

                        case TextFieldWidgetDefinition _:
                            return ConstructFieldViewModel<TextFieldViewModel>();

                        case UrlFieldWidgetDefinition _:
                            return ConstructFieldViewModel<UrlFieldViewModel>();

                        case ReadOnlyTreeFieldDefinition _:
                            return ConstructFieldViewModel<StringTreeSuggest.ReadOnlyTreeFieldViewModel>();
                    }

                    if (hasSuggestion)
                    {
                        return ConstructFieldViewModel<Suggestion.SuggestedFieldViewModel>();
                    }

                    if (concreteFieldDefinition.IsDurationField())
                    {
                        return ConstructFieldViewModel<DurationFieldViewModel>();
                    }

                    // Example: a LongString field not named Notes2, with a widget not matched
                    // above, gets StringFieldViewModel. Double, Decimal and Currency all share
                    // DecimalFieldViewModel.
                    switch (concreteFieldDefinition.FieldType)
                    {
                        case FieldType.LongString:
                        {
                            if (concreteFieldDefinition.FieldName.Equals(FieldNames.Notes2))
                            {
                                return ConstructFieldViewModel<TextFieldViewModel>();
                            }

                            return ConstructFieldViewModel<StringFieldViewModel>();
                        }

                        case FieldType.DateTime:
                        {
                            return ConstructFieldViewModel<DateTimes.DateTimeFieldViewModel>();
                        }

                        case FieldType.Boolean:
                        {
                            if (concreteFieldDefinition.FieldName.Equals(FieldNames.Todo.IsControlled))
                            {
                                return ConstructFieldViewModel<TaskMonitoringBooleanFieldViewModel>();
                            }

                            return ConstructFieldViewModel<BooleanFieldViewModel>();
                        }

                        case FieldType.Integer:
                        {
                            return ConstructFieldViewModel<IntegerFieldViewModel>();
                        }

                        case FieldType.Long:
                        {
                            return ConstructFieldViewModel<LongFieldViewModel>();
                        }

                        case FieldType.ShortString:
                        {
                            return ConstructFieldViewModel<StringFieldViewModel>();
                        }

                        case FieldType.Double:
                        case FieldType.Decimal:
                        case FieldType.Currency:
                        {
                            return ConstructFieldViewModel<DecimalFieldViewModel>();
                        }

                        // Binary attachments reuse the same link view model as
                        // LinkFieldWidgetDefinition.
                        case FieldType.BinaryAttachment:
                        {
                            return ConstructFieldViewModel<LinkFieldViewModel>();
                        }

                        case FieldType.TreeRelationship:
                        {
                            return ConstructFieldViewModel<StringTreeSuggest.StringTreeSuggestFieldViewModel>();
                        }

                        default:
                            // This null propagates out of Create as "no widget".
                            return null;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the factory for TFieldViewModel registered under the FieldViewModel base type.
        /// </summary>
        private FieldViewModel ConstructFieldViewModel<TFieldViewModel>()
            where TFieldViewModel : FieldViewModel
        {
            return _appConstructFactory.Create<FieldViewModel, TFieldViewModel>();
        }

        /// <summary>
        /// Registers every extension the extension factory yields for this type, field and view
        /// model, in the order they are produced.
        /// </summary>
        private void RegisterFieldExtensions
        (
            IExtensibleFieldViewModel fieldViewModel,
            IObjectTypeDefinition objectTypeDefinition,
            IFieldDefinition fieldDefinition
        )
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var extension in _fieldWidgetExtensionFactory.Create(objectTypeDefinition!, fieldDefinition!, fieldViewModel))
            {
                fieldViewModel.RegisterExtension(extension);
            }
        }
    }
}
