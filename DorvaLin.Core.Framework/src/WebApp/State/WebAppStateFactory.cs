/*
 * Builds the client-facing state of one embedded web widget as a WebAppStateItems collection
 * wrapped in a WebAppState. Items are added in a fixed order: the owner form's editMode, then
 * readOnly and enabled from the condition aggregators, then one item per widget property. Property
 * items follow the custom widget definition registered under "AppId.WidgetId" when one exists, and
 * each declared property type decides how its configured value is read; otherwise the kind of each
 * configured value is inferred. A value may become a literal, a script evaluated against the owner
 * form, a field bound through the form's context, or a named web app context item, and missing or
 * mismatched input maps to null or to a shared null placeholder item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.Framework.WebApp.Context.Items;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Interop.Events;
using DorvaLin.Core.Framework.WebApp.State.Items;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.State
{
    /// <summary>
    /// Holds no state beyond the injected services, and every call creates a fresh
    /// WebAppStateItems, so one instance can build state for many widgets.
    /// </summary>
    internal class WebAppStateFactory : IWebAppStateFactory
    {
        protected static readonly ILogger Logger = LogManager.Get<WebAppStateFactory>();

        /// <summary>
        /// Used only to look up custom widget definitions by their "AppId.WidgetId" key.
        /// </summary>
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        /// <summary>
        /// Passed on to field and field-metadata items; the factory itself never calls it.
        /// </summary>
        private readonly IWebAppDataFactory _webAppDataFactory;
        private readonly IWebAppInteropEventFactory _webAppInteropEventFactory;
        /// <summary>
        /// Resolves object types to their field definitions for metadata items, used when a field
        /// is bound to a type rather than to a data object.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public WebAppStateFactory(IDefinitionRepository definitionRepository,
                                  IScriptEvaluatorFactory scriptEvaluatorFactory,
                                  IWebAppDataFactory webAppDataFactory,
                                  IWebAppInteropEventFactory webAppInteropEventFactory,
                                  IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _definitionRepository = definitionRepository;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _webAppDataFactory = webAppDataFactory;
            _webAppInteropEventFactory = webAppInteropEventFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        /// <summary>
        /// Every argument may be null. Without a form there is no editMode item and no scripted or
        /// field-bound values, without aggregators readOnly and enabled fall back to false and
        /// true, and without a definition only the default items are produced.
        /// </summary>
        public IWebAppState CreateWebWidgetState(IWebWidgetDefinition webWidgetDefinition,
                                                 IFormViewModel ownerForm,
                                                 IConditionAggregator readonlyAggregator,
                                                 IConditionAggregator enabledAggregator,
                                                 IWebAppContext webAppContext)
        {
            // Order matters because WebAppStateItems.AsDictionary lets a later item replace an
            // earlier one with the same name, so a widget property named "readOnly" or "enabled"
            // would take the place of the default item.
            var stateItems = new WebAppStateItems();
            AppendDefaultFormStateItems(stateItems, ownerForm);
            AppendDefaultWidgetStateItems(stateItems, readonlyAggregator, enabledAggregator);
            AppendPropertyStateItems(stateItems, webWidgetDefinition, ownerForm, webAppContext);

            return new WebAppState(_webAppInteropEventFactory, stateItems);
        }

        private void AppendDefaultFormStateItems(WebAppStateItems stateItems, IFormViewModel ownerForm)
        {
            if (ownerForm != null)
            {
                // The comparison is evaluated once here, so the item holds the mode at creation
                // time as a plain bool.
                stateItems.Add("editMode", new WebAppValueStateItem<bool>(ownerForm.Mode == FormState.Edit));
            }
        }

        private void AppendDefaultWidgetStateItems(WebAppStateItems stateItems,
                                                   IConditionAggregator readonlyAggregator,
                                                   IConditionAggregator enabledAggregator)
        {
            // A null aggregator means no condition was configured and gives the constant defaults
            // readOnly=false and enabled=true; otherwise the item wraps the aggregator.
            IWebAppStateItem readonlyStateItem = readonlyAggregator == null
                                                     ? new WebAppValueStateItem<bool>(false)
                                                     : new WebAppConditionStateItem(readonlyAggregator);
            stateItems.Add("readOnly", readonlyStateItem);

            IWebAppStateItem enabledStateItem = enabledAggregator == null
                                                    ? new WebAppValueStateItem<bool>(true)
                                                    : new WebAppConditionStateItem(enabledAggregator);
            stateItems.Add("enabled", enabledStateItem);
        }

        private void AppendPropertyStateItems(WebAppStateItems stateItems,
                                              IWebWidgetDefinition webWidgetDefinition,
                                              IFormViewModel ownerForm,
                                              IWebAppContext webAppContext)
        {
            if (webWidgetDefinition == null)
            {
                return;
            }

            // A widget with no State section, or with no items in it, is treated as having no
            // configured values rather than failing.
            WebAppStateItemProperty[] stateItemProperties = webWidgetDefinition.State?.Items ??
                                                            Array.Empty<WebAppStateItemProperty>();

            // For example AppId "sales" and WidgetId "chart" give the lookup key "sales.chart".
            var widgetKey = webWidgetDefinition.AppId + "." + webWidgetDefinition.WidgetId;
            if (_definitionRepository.CustomWidgets.TryGetCustomWidgetDefinition(widgetKey, out var widgetDefinition))
            {
                AppendStateItemsWithDefinition(stateItems, stateItemProperties, widgetDefinition, ownerForm,
                                               webAppContext);
            }
            else
            {
                AppendStateItemsWithInferredDefinition(stateItems, stateItemProperties, ownerForm);
            }
        }

        private void AppendStateItemsWithDefinition(WebAppStateItems stateItems,
                                                    IReadOnlyCollection<WebAppStateItemProperty> stateItemProperties,
                                                    DorvaLin.Core.DSL.Model.Widget.Custom.CustomWidgetDefinition widgetDefinition,
                                                    IFormViewModel ownerForm,
                                                    IWebAppContext webAppContext)
        {
            // Iterates the declared properties, not the configured ones. Configured values whose
            // name is not declared are ignored, and a declared property with no configured value
            // still gets an item (an empty collection or the null placeholder) unless its type is
            // unsupported. If several configured values share a name, FirstOrDefault uses the
            // first.
            foreach (var widgetPropertyDefinition in widgetDefinition.Properties)
            {
                WebAppStateItemProperty stateItemProperty =
                    stateItemProperties.FirstOrDefault(property => property.Name == widgetPropertyDefinition.Name);

                if (widgetPropertyDefinition.IsCollection)
                {
                    // The 'as' cast turns a missing value or a non-collection value into null,
                    // which yields an empty collection.
                    IWebAppStateItem stateItem =
                        CreateCollectionStateItemWithDefinition(stateItemProperty as WebAppStateCollectionItemProperty,
                                                                widgetPropertyDefinition, ownerForm, webAppContext);
                    stateItems.Add(widgetPropertyDefinition.Name, stateItem);
                }
                else
                {
                    // In the same way, a collection configured for a single-valued property
                    // becomes null here and produces the null placeholder.
                    var valueProperty = stateItemProperty as WebAppStateValueItemProperty;
                    if (TryCreateValueStateItemWithDefinition(valueProperty, widgetPropertyDefinition.Type, ownerForm,
                                                              webAppContext, out var stateItem))
                    {
                        stateItems.Add(widgetPropertyDefinition.Name, stateItem);
                    }
                }
            }
        }

        /// <summary>
        /// Each element is converted with the property's declared type. Unconvertible elements come
        /// back as the null placeholder rather than being dropped, so they stay in the list and
        /// keep their positions. An unsupported type drops every element.
        /// </summary>
        private IWebAppStateItem CreateCollectionStateItemWithDefinition(
            WebAppStateCollectionItemProperty collectionStateItemProperty,
            DorvaLin.Core.DSL.Model.Widget.Custom.CustomWidgetPropertyDefinition widgetPropertyDefinition,
            IFormViewModel ownerForm,
            IWebAppContext webAppContext)
        {
            var valueStateItems = new List<IWebAppStateItem>();
            if (collectionStateItemProperty != null)
            {
                foreach (IWebAppStateValueProperty valueProperty in collectionStateItemProperty.Values)
                {
                    if (TryCreateValueStateItemWithDefinition(valueProperty, widgetPropertyDefinition.Type, ownerForm,
                                                              webAppContext, out var valueStateItem))
                    {
                        valueStateItems.Add(valueStateItem);
                    }
                }
            }

            return new WebAppCollectionStateItem(valueStateItems);
        }

        /// <summary>
        /// Maps the declared type name, by exact case-sensitive match, to a converter. Returns
        /// false only for an unknown type, which is logged and skips the property. For a known type
        /// whose value is absent or of the wrong kind it returns true with WebAppNullStateItem, so
        /// the property name is still sent.
        /// </summary>
        private bool TryCreateValueStateItemWithDefinition(IWebAppStateValueProperty valueProperty,
                                                           string widgetPropertyType,
                                                           IFormViewModel ownerForm,
                                                           IWebAppContext webAppContext,
                                                           out IWebAppStateItem stateItem)
        {
            IWebAppStateItem outStateItem = null;

            switch (widgetPropertyType)
            {
                case "boolean":
                    outStateItem = CreateValueStateItem<bool>(valueProperty, ownerForm);
                    break;
                case "decimal":
                    outStateItem = CreateDecimalStateItem(valueProperty, ownerForm);
                    break;
                case "int":
                    outStateItem = CreateValueStateItem<int>(valueProperty, ownerForm);
                    break;
                case "string":
                    outStateItem = CreateStringStateItem(valueProperty, ownerForm);
                    break;
                // Colour, enum and translation values share the string handling, including script
                // support.
                case "color":
                    outStateItem = CreateStringStateItem(valueProperty, ownerForm);
                    break;
                case "enum":
                    outStateItem = CreateStringStateItem(valueProperty, ownerForm);
                    break;
                case "translation":
                    outStateItem = CreateStringStateItem(valueProperty, ownerForm);
                    break;
                case "objecttype":
                    outStateItem = CreateObjectTypeStateItem(valueProperty);
                    break;
                case "field":
                    // Field bindings need the form's context, so without an owner form the result
                    // is the null placeholder.
                    outStateItem = CreateFieldStateItem(valueProperty, ownerForm?.Context);
                    break;
                case "dataobject":
                    outStateItem = CreateContextStateItem<IContextItemWithDataObject>(webAppContext, valueProperty);
                    break;
                // Mass data accepts two kinds of context item, checked in
                // CreateMassDataContextStateItem.
                case "massdata":
                    outStateItem = CreateMassDataContextStateItem(webAppContext, valueProperty);
                    break;
                case "aggregation":
                    outStateItem = CreateContextStateItem<IContextItemWithAggregation>(webAppContext, valueProperty);
                    break;
                default:
                    Logger.Warn($"Unsupported web widget property type \"{widgetPropertyType}\".");
                    stateItem = null;
                    return false;
            }

            // Substituting the shared null item keeps the property present in the state even when
            // no value could be built.
            stateItem = outStateItem ?? WebAppNullStateItem.Instance;
            return true;
        }

        private void AppendStateItemsWithInferredDefinition(WebAppStateItems stateItems,
                                                            IEnumerable<WebAppStateItemProperty> stateItemProperties,
                                                            IFormViewModel ownerForm)
        {
            foreach (WebAppStateItemProperty stateItemProperty in stateItemProperties)
            {
                IWebAppStateItem stateItem = CreateStateItemWithInferredDefinition(stateItemProperty, ownerForm);
                if (stateItem != null)
                {
                    stateItems.Add(stateItemProperty.Name, stateItem);
                }
            }
        }

        /// <summary>
        /// Used when no widget definition exists, so the kind is guessed from the stored value.
        /// Only single-value properties are handled, and collections return null. The checks run
        /// field, decimal, int, string, bool, and the first successful TryGetValue decides. Scripts
        /// are not evaluated on this path.
        /// </summary>
        private IWebAppStateItem CreateStateItemWithInferredDefinition(WebAppStateItemProperty stateItemProperty,
                                                                       IFormViewModel ownerForm)
        {
            if (!(stateItemProperty is WebAppStateValueItemProperty valueProperty))
            {
                return null;
            }
            else if (valueProperty.TryGetValue(out FieldProperty fieldProperty))
            {
                return CreateFieldStateItem(fieldProperty, ownerForm?.Context);
            }
            else if (valueProperty.TryGetValue(out decimal decimalValue))
            {
                // Decimals are sent as invariant-culture strings, so 1.5 becomes "1.5" even where
                // the current culture would write "1,5".
                return CreateValueStateItem(Convert.ToString(decimalValue, CultureInfo.InvariantCulture));
            }
            else if (valueProperty.TryGetValue(out int intValue))
            {
                return CreateValueStateItem(intValue);
            }
            else if (valueProperty.TryGetValue(out string stringValue))
            {
                return CreateValueStateItem(stringValue);
            }
            else if (valueProperty.TryGetValue(out bool boolValue))
            {
                return CreateValueStateItem(boolValue);
            }

            return null;
        }

        private IWebAppStateItem CreateFieldStateItem(IWebAppStateValueProperty valueProperty, IContext formContext)
        {
            // A missing value, or one that is not a field reference, yields null.
            return valueProperty != null && valueProperty.TryGetValue(out FieldProperty fieldProperty)
                       ? CreateFieldStateItem(fieldProperty, formContext)
                       : null;
        }

        /// <summary>
        /// Picks the context item first: an empty ContextItemName means the form's primary item,
        /// otherwise the named one, and a missing item yields null. A qualified name needs an item
        /// with source and target object types and produces definition-only metadata for the chosen
        /// side. An unqualified name produces a data-bound field item when the context item carries
        /// a data object, and metadata for the item's object type otherwise.
        /// </summary>
        private IWebAppStateItem CreateFieldStateItem(FieldProperty fieldProperty, IContext formContext)
        {
            // Returns null when the object type has no definition or the definition has no such
            // field, so unknown fields produce no item.
            IWebAppStateItem CreateFieldMetadataStateItem(ObjectType objectType, FieldName fieldName)
            {
                if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out IObjectTypeDefinition objectTypeDefinition) ||
                    !objectTypeDefinition.Fields.TryGetValue(fieldName, out FieldDefinition fieldDefinition))
                {
                    return null;
                }

                return new WebAppFieldMetadataStateItem(_webAppDataFactory, objectType, fieldDefinition);
            }

            if (formContext == null || fieldProperty == null || string.IsNullOrEmpty(fieldProperty.Name))
            {
                return null;
            }

            IContextItem contextItem;
            if (string.IsNullOrEmpty(fieldProperty.ContextItemName))
            {
                if (!formContext.TryGetPrimary(out contextItem))
                {
                    return null;
                }
            }
            else if (!formContext.TryGet(fieldProperty.ContextItemName, out contextItem))
            {
                return null;
            }

            // A qualified name carries an object type part, which here must name either the source
            // or the target type of the context item.
            if (fieldProperty.Name.IsQualified())
            {
                if (!(contextItem is IContextItemWithSourceTargetObjectTypes contextItemWithSourceTarget))
                {
                    return null;
                }

                fieldProperty.Name.ExtractObjectTypeNameAndFieldName(out ObjectTypeName objectTypeName, out FieldName fieldName);
                if (objectTypeName.IsSourceType())
                {
                    return CreateFieldMetadataStateItem(contextItemWithSourceTarget.SourceObjectType, fieldName);
                }

                if (objectTypeName.IsTargetType())
                {
                    return CreateFieldMetadataStateItem(contextItemWithSourceTarget.TargetObjectType, fieldName);
                }

                // A qualifier that is neither source nor target matches nothing.
                return null;
            }

            // Checked before the object type case, so an item offering both a data object and an
            // object type gets the data-bound item.
            if (contextItem is IContextItemWithDataObject contextItemWithDataObject)
            {
                return new WebAppFieldStateItem(_webAppDataFactory, contextItemWithDataObject, fieldProperty.Name);
            }

            if (contextItem is IContextItemWithObjectType contextItemWithObjectType)
            {
                return CreateFieldMetadataStateItem(contextItemWithObjectType.ObjectType, fieldProperty.Name);
            }

            return null;
        }

        /// <summary>
        /// Keeps only the id part of the configured object type id and drops its namespace. Scripts
        /// are not supported for this type, and a missing or non-string value yields null.
        /// </summary>
        private IWebAppStateItem CreateObjectTypeStateItem(IWebAppStateValueProperty valueProperty)
        {
            if (valueProperty == null || !valueProperty.TryGetValue(out string objectTypeId) || objectTypeId == null)
            {
                return null;
            }

            objectTypeId.ExtractNamespaceAndId(out _, out objectTypeId);
            return CreateValueStateItem(objectTypeId);
        }

        private IWebAppStateItem CreateStringStateItem(IWebAppStateValueProperty valueProperty, IFormViewModel ownerForm)
        {
            // A script takes precedence over a literal, but only when there is an owner form to
            // evaluate it against.
            if (TryCreateScriptedStateItem<string>(valueProperty, ownerForm, out IWebAppStateItem scriptedStateItem))
            {
                return scriptedStateItem;
            }

            if (valueProperty == null || !valueProperty.TryGetValue(out string stringValue) || stringValue == null)
            {
                return null;
            }

            return CreateValueStateItem(stringValue);
        }

        private IWebAppStateItem CreateDecimalStateItem(IWebAppStateValueProperty valueProperty,
                                                        IFormViewModel ownerForm)
        {
            // Script results are nullable, so a script returning null gives a null state value
            // instead of a string.
            string ConvertScriptDecimalValue(decimal? scriptValue)
            {
                return scriptValue == null
                           ? null
                           : Convert.ToString(scriptValue, CultureInfo.InvariantCulture);
            }

            if (TryCreateScriptedStateItem<decimal?, string>(valueProperty, ownerForm, ConvertScriptDecimalValue,
                                                             out IWebAppStateItem scriptedStateItem))
            {
                return scriptedStateItem;
            }

            // Literal decimals become invariant strings like the script results, so decimals reach
            // the client as text on both paths.
            if (valueProperty != null && valueProperty.TryGetValue(out decimal decimalValue))
            {
                return CreateValueStateItem(Convert.ToString(decimalValue, CultureInfo.InvariantCulture));
            }

            if (valueProperty != null && valueProperty.TryGetValue(out int decimalIntValue))
            {
                // Integers written where a decimal is expected are formatted with "#.0": 5 becomes
                // "5.0" and -3 becomes "-3.0".
                return CreateValueStateItem(decimalIntValue.ToString("#.0", CultureInfo.InvariantCulture));
            }

            return null;
        }

        /// <summary>
        /// Used for bool and int. The script is typed as the nullable form so that a script may
        /// also yield no value.
        /// </summary>
        private IWebAppStateItem CreateValueStateItem<TValue>(
            IWebAppStateValueProperty valueProperty, IFormViewModel ownerForm)
            where TValue : struct
        {
            if (TryCreateScriptedStateItem<TValue?>(valueProperty, ownerForm, out IWebAppStateItem scriptedStateItem))
            {
                return scriptedStateItem;
            }

            // Without a script the value must read as TValue; otherwise this returns null, which
            // the caller turns into the placeholder.
            if (valueProperty == null || !valueProperty.TryGetValue(out TValue value))
            {
                return null;
            }

            return CreateValueStateItem(value);
        }

        /// <summary>
        /// Produces a script-backed item only when the value holds a ScriptProperty and an owner
        /// form exists. Otherwise it reports false, so the caller falls through to its literal
        /// checks.
        /// </summary>
        private bool TryCreateScriptedStateItem<TScriptValue>(IWebAppStateValueProperty valueProperty,
                                                              IFormViewModel ownerForm,
                                                              out IWebAppStateItem scriptedStateItem)
        {
            scriptedStateItem = null;
            if (valueProperty != null &&
                valueProperty.TryGetValue(out ScriptProperty scriptProperty) &&
                ownerForm != null)
            {
                scriptedStateItem = new WebAppScriptedStateItem<TScriptValue>(_scriptEvaluatorFactory, ownerForm,
                                                                              scriptProperty);
            }

            return scriptedStateItem != null;
        }

        /// <summary>
        /// Same as the overload above, but the item passes each script result through
        /// valueConverter, which lets the script type differ from the state value type, as in the
        /// decimal-to-string case.
        /// </summary>
        private bool TryCreateScriptedStateItem<TScriptValue, TStateValue>(IWebAppStateValueProperty valueProperty,
                                                                           IFormViewModel ownerForm,
                                                                           Func<TScriptValue, TStateValue>
                                                                               valueConverter,
                                                                           out IWebAppStateItem scriptedStateItem)
        {
            scriptedStateItem = null;
            if (valueProperty != null &&
                valueProperty.TryGetValue(out ScriptProperty scriptProperty) &&
                ownerForm != null)
            {
                scriptedStateItem = new WebAppScriptedStateItem<TScriptValue, TStateValue>(_scriptEvaluatorFactory,
                                                                                           ownerForm, scriptProperty,
                                                                                           valueConverter);
            }

            return scriptedStateItem != null;
        }

        /// <summary>
        /// Plain constant item holding the value given at creation.
        /// </summary>
        private IWebAppStateItem CreateValueStateItem<TValue>(TValue value)
        {
            return new WebAppValueStateItem<TValue>(value);
        }

        /// <summary>
        /// The name must refer to a stateless-loading mass data item or to a dependent data objects
        /// item; any other kind of item yields null.
        /// </summary>
        private IWebAppStateItem CreateMassDataContextStateItem(IWebAppContext webAppContext,
                                                                IWebAppStateValueProperty valueProperty)
        {
            if (webAppContext == null ||
                valueProperty == null ||
                !valueProperty.TryGetValue(out string name) ||
                string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (!webAppContext.IsOfType<IMassDataContextItemWithStatelessLoading>(name) &&
                !webAppContext.IsOfType<IDependentDataObjectsContextItem>(name))
            {
                return null;
            }

            return CreateContextStateItem(webAppContext.Get(name));
        }

        /// <summary>
        /// Looks up a context item by the configured name and wraps it only when it is a
        /// TContextItem, so a name pointing at an item of another kind yields null.
        /// </summary>
        private IWebAppStateItem CreateContextStateItem<TContextItem>(
            IWebAppContext webAppContext, IWebAppStateValueProperty valueProperty)
            where TContextItem : class, IContextItem
        {
            if (webAppContext == null ||
                valueProperty == null ||
                !valueProperty.TryGetValue(out string name) ||
                string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (!webAppContext.IsOfType<TContextItem>(name))
            {
                return null;
            }

            return CreateContextStateItem(webAppContext.Get(name));
        }

        private IWebAppStateItem CreateContextStateItem(IWebAppContextItem webAppContextItem)
        {
            // Guards against a null item from the context lookup, so no wrapper is made around
            // nothing.
            if (webAppContextItem == null)
            {
                return null;
            }

            return new WebAppContextItemStateItem(webAppContextItem);
        }
    }
}
