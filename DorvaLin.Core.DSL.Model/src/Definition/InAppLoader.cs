/*
 * Builds an InAppDefinition from the JSON token of one app definition. Load reads the top-level
 * properties, then walks into the forms, and into each form's context items, states and events,
 * before it hands the finished definition to the navigation loader. Filter, ordering and
 * team-filter parsing go to the injected IQueryLoader, and headers and widget content go to the
 * IWidgetLoader. Context items are created through ContextItemDefinitionFactory. Missing sections
 * come back as null or as empty collections. Most unrecognised or incomplete entries are dropped,
 * some with a warning logged. No per-call state is kept, so one loader can load several
 * definitions in turn.
 */
namespace DorvaLin.Core.DSL.Model.Definition
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Base.Resource;
    using Base.Resource.Strings;
    using VelreRa.Logging;
    using Context;
    using Context.Constraint;
    using Context.Item;
    using Data;
    using LorleRix.DomainEntity;
    using Form;
    using Form.Event;
    using InApp;
    using Newtonsoft.Json.Linq;
    using Scripting;
    using State;
    using Widget.Definition;
    using Widget.Definition.Header;
    using Widget.Property;
    using VelreRa.Extensions;

    /// <summary>
    /// Utility class for loading an <see cref="InAppDefinition"/> from an application bundle.
    /// </summary>
    internal sealed class InAppLoader : ISingleDefinitionLoader<InAppDefinition>
    {
        /// <summary>
        /// Shared by all instances; used only for warnings about constraint types, operators and
        /// literals that the loader does not recognise.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<InAppLoader>();

        /// <summary>
        /// Receives every filter, ordering and team-filter fragment, from context-item queries and
        /// from aggregation group "where" clauses.
        /// </summary>
        private readonly IQueryLoader _queryLoader;
        /// <summary>
        /// Turns header, content, fixed content and additional content tokens into widget
        /// definitions, always with the app id passed along.
        /// </summary>
        private readonly IWidgetLoader _widgetLoader;

        /// <summary>
        /// Internal and writable, so code in the same assembly can swap the factory after
        /// construction; GetContextItemByType reads it on every context item.
        /// </summary>
        internal IContextItemDefinitionFactory ContextItemDefinitionFactory;
        /// <summary>
        /// Read only at the end of Load, once the definition is fully built; like the factory, it
        /// can be replaced after construction.
        /// </summary>
        internal INavigationLoader NavigationLoader;

        /// <summary>
        /// Constructs an <see cref="InAppLoader"/>.
        /// </summary>
        /// <param name="queryLoader">loader for queries in the bundle</param>
        /// <param name="widgetLoader">loader for content in the bundle</param>
        public InAppLoader(IQueryLoader queryLoader, IWidgetLoader widgetLoader)
        {
            _queryLoader = queryLoader;
            _widgetLoader = widgetLoader;
            // Default collaborators are created here; only the query and widget loaders come from
            // the caller.
            ContextItemDefinitionFactory = new ContextItemDefinitionFactory();
            NavigationLoader = new NavigationLoader();
        }

        /// <summary>
        /// Loads an <see cref="InAppDefinition"/>.
        /// </summary>
        /// <param name="jsonAppDefinition">the JSON node representing the app definition.</param>
        /// <returns>an <see cref="InAppDefinition"/>.</returns>
        public InAppDefinition Load(JToken jsonAppDefinition)
        {
            // Id and iconHash are read with Value<string>, so a missing key gives null rather than
            // an exception; the id is passed on to every form and widget.
            var id = jsonAppDefinition.Value<string>("id");
            var iconHashValue = jsonAppDefinition.Value<string>("iconHash");
            // The initializer reads every top-level section. Forms are keyed by id. A missing
            // "standalone" key defaults to true, while missing translations become an empty
            // dictionary and missing script modules become null.
            var appDefinition = new InAppDefinition(id, iconHashValue)
            {
                Standalone = jsonAppDefinition["standalone"]?.Value<bool>() ?? true,
                Name = new TranslationProperty(jsonAppDefinition.Value<string>("name")),
                Color = LoadColor(jsonAppDefinition.Value<string>("color")),
                ProductKey = jsonAppDefinition["productKey"]?.Value<string>(),
                TargetClients = LoadTargetClient(jsonAppDefinition["targetClient"]?.Value<JArray>()),
                Forms = LoadForms(jsonAppDefinition["forms"], id),
                Translations = LoadTranslations(jsonAppDefinition["translations"]),
                ScriptModules = LoadScriptModules(jsonAppDefinition["scriptModules"])
            };

            var inAppDefinition = appDefinition;
            // Runs after the initializer, so for the one special id the localized title replaces
            // whatever name the JSON gave.
            SetMobileSpecificAppNames(id, inAppDefinition);

            // Navigation is optional; when it is present it is loaded into the already-built
            // definition, so it can refer to forms and names set above.
            var navigationJson = jsonAppDefinition.Value<JObject>("navigation");
            if (navigationJson != null)
            {
                NavigationLoader.LoadInAppNavigations(navigationJson, inAppDefinition);
            }

            return inAppDefinition;
        }

        /// <summary>
        /// Returns null, not an empty set, when "targetClient" is absent, so callers can tell "not
        /// specified" from "no clients". Duplicate client strings collapse into one entry in the
        /// HashSet.
        /// </summary>
        private static ISet<TargetClient> LoadTargetClient(JArray targetClients)
        {
            if (targetClients == null)
            {
                return null;
            }

            return new HashSet<TargetClient>(targetClients.Select(client =>
                client.Value<string>().ToEnumValue<TargetClient>()));
        }

        private static void SetMobileSpecificAppNames(string inAppId, InAppDefinition inAppDefinition)
        {
            // Ordinal, case-sensitive comparison against the one id that gets a localized title
            // from the string resources; Trim removes surrounding whitespace from that resource
            // text.
            if (inAppId == "smartdesign.appselection")
            {
                inAppDefinition.Name = (TranslationProperty)Strings.AppSelectorTitle.Trim();
            }
        }

        /// <summary>
        /// Keys each translation by the last dot-separated segment of its id:
        /// {"id":"app.labels.title","value":"Title"} is stored as "title" -&gt; "Title". Two ids
        /// with the same last segment, such as "a.title" and "b.title", collide, and the later one
        /// overwrites the earlier.
        /// </summary>
        private Dictionary<string, string> LoadTranslations(JToken translationToken)
        {
            var translations = new Dictionary<string, string>();
            if (translationToken == null)
            {
                return translations;
            }

            foreach (var value in translationToken)
            {
                // An entry with no id, or whose id ends in a dot (last segment empty), is skipped;
                // the value itself may be null.
                var key = value.Value<string>("id")?.Split('.')?.Last();
                if (!string.IsNullOrEmpty(key))
                {
                    translations[key] = value.Value<string>("value");
                }
            }

            return translations;
        }

        /// <summary>
        /// Each form is built in full first, then indexed by id. When ids repeat, the first form in
        /// JSON order is kept and the later duplicates are dropped silently.
        /// </summary>
        private IDictionary<string, FormDefinition> LoadForms(JToken jsonFormDefinitions, string inAppId)
        {
            if (jsonFormDefinitions == null)
            {
                return new Dictionary<string, FormDefinition>();
            }

            var formDefinitions = new List<FormDefinition>();
            foreach (var jsonFormDefinition in jsonFormDefinitions)
            {
                // The form-level header is parsed once and passed to LoadStates as the fallback
                // for states that have no header of their own.
                var formHeader = LoadHeader(inAppId, jsonFormDefinition.Value<JObject>("header"));

                var formDefinition = new FormDefinition(jsonFormDefinition.Value<string>("id"), inAppId)
                {
                    Context = LoadContext(jsonFormDefinition.Value<JArray>("context")),
                    States = LoadStates(inAppId, jsonFormDefinition.Value<JToken>("states"), formHeader),
                    Events = LoadEvents(jsonFormDefinition.Value<JArray>("events"))
                };
                formDefinitions.Add(formDefinition);
            }

            var forms = new Dictionary<string, FormDefinition>();
            foreach (var formDefinition in formDefinitions)
            {
                if (!forms.ContainsKey(formDefinition.Id))
                {
                    forms.Add(formDefinition.Id, formDefinition);
                }
            }

            return forms;
        }

        /// <summary>
        /// Content that the widget loader returns but that does not implement IFormHeaderDefinition
        /// becomes null through the "as" cast, so it reads the same as having no header.
        /// </summary>
        private IFormHeaderDefinition LoadHeader(string inAppId, JObject jsonHeader)
        {
            if (jsonHeader == null)
            {
                return null;
            }

            return LoadContent(inAppId, jsonHeader) as IFormHeaderDefinition;
        }

        /// <summary>
        /// Always returns a ContextDefinition, empty when "context" is missing. An item whose type
        /// the factory cannot create is skipped, and the common flags are filled before the
        /// type-specific branches.
        /// </summary>
        private ContextDefinition LoadContext(JToken contextItems)
        {
            var contextDefinition = new ContextDefinition();
            if (contextItems == null)
            {
                return contextDefinition;
            }

            foreach (var contextItemJson in contextItems)
            {
                var contextItemType = GetContextItemByType(contextItemJson);
                if (contextItemType == null)
                {
                    // The factory returned null for this type/objectType pair, so no entry is
                    // added for it.
                    continue;
                }

                var contextEntryDefinition = new ContextEntryDefinition(contextItemJson.Value<string>("name"), contextItemType)
                {
                    Imported = contextItemJson.Value<bool>("imported"),
                    Optional = contextItemJson["optional"]?.Value<bool>() ?? false,
                    Primary = contextItemJson.Value<bool>("primary"),
                    Role = contextItemJson["role"]?.Value<string>()
                };

                // The chain is tested from top to bottom and the first matching pattern wins. If
                // one of these definition types derives from another, the more derived one must be
                // tested before its base.
                if (contextItemType is DataObjectContextItemDefinition dataObjectContextItemDefinition)
                {
                    dataObjectContextItemDefinition.Constraint = LoadConstraint(contextItemJson.Value<JObject>("constraint"));
                }
                else if (contextItemType is LinkMassDataContextItemDefinition linkMassDataContextItemDefinition)
                {
                    linkMassDataContextItemDefinition.SourceContextItemName = contextItemJson.Value<string>("source");
                    linkMassDataContextItemDefinition.SourceObjectType = ObjectType.CreateWithFullyQualifiedTypeId(contextItemJson.Value<string>("sourceObjectType"));
                    linkMassDataContextItemDefinition.TargetObjectType = ObjectType.CreateWithFullyQualifiedTypeId(contextItemJson.Value<string>("targetObjectType"));
                    linkMassDataContextItemDefinition.Attributes = contextItemJson.Value<JArray>("linkAttributes")?.Select(attribute => attribute.ToString()).ToList();
                    linkMassDataContextItemDefinition.SourceRoles = contextItemJson.Value<JArray>("sourceRoles")?.Select(role => role.ToString()).ToList();
                    linkMassDataContextItemDefinition.TargetRoles = contextItemJson.Value<JArray>("targetRoles")?.Select(role => role.ToString()).ToList();
                    // Only these three exact upper-case strings are mapped. Any other value, or a
                    // missing key, leaves LinkDirection as the definition already holds it.
                    switch (contextItemJson.Value<string>("linkDirection"))
                    {
                        case "BIDIRECTIONAL":
                            linkMassDataContextItemDefinition.LinkDirection = LinkDirection.Bidirectional;
                            break;
                        case "SOURCE_TO_TARGET":
                            linkMassDataContextItemDefinition.LinkDirection = LinkDirection.SourceToTarget;
                            break;
                        case "TARGET_TO_SOURCE":
                            linkMassDataContextItemDefinition.LinkDirection = LinkDirection.TargetToSource;
                            break;
                    }

                    // The query's team filter is resolved against the link's target object type,
                    // not the object type the factory got.
                    linkMassDataContextItemDefinition.Query = LoadQuery(contextItemJson.Value<JObject>("query"), linkMassDataContextItemDefinition.TargetObjectType);
                    linkMassDataContextItemDefinition.Summary = SummaryLoader.Load(contextItemJson.Value<JObject>("summary"));
                    linkMassDataContextItemDefinition.Table = LoadTable(contextItemJson.Value<JObject>("table"));
                }
                else if (contextItemType is DataObjectMassDataContextItemDefinition dataObjectMassDataContextItemDefinition)
                {
                    dataObjectMassDataContextItemDefinition.Query = LoadQuery(contextItemJson.Value<JObject>("query"), dataObjectMassDataContextItemDefinition.ObjectType);
                    dataObjectMassDataContextItemDefinition.Summary = SummaryLoader.Load(contextItemJson.Value<JObject>("summary"));
                    dataObjectMassDataContextItemDefinition.Title = contextItemJson.Value<string>("title");
                    dataObjectMassDataContextItemDefinition.Table = LoadTable(contextItemJson.Value<JObject>("table"));
                }
                else if (contextItemType is LinkedDataObjectContextItemDefinition linkedDataObjectContextItemDefinition)
                {
                    // Linked and parent items name their source through the "context" key, while
                    // link mass data, dependent objects and aggregations use "source".
                    linkedDataObjectContextItemDefinition.SourceContextItemName = contextItemJson.Value<string>("context");
                    linkedDataObjectContextItemDefinition.LinkFieldName = (FieldName)contextItemJson.Value<string>("link");
                }
                else if (contextItemType is ParentDataObjectContextItemDefinition parentDataObjectContextItemDefinition)
                {
                    parentDataObjectContextItemDefinition.SourceContextItemName = contextItemJson.Value<string>("context");
                    parentDataObjectContextItemDefinition.ObjectType = ObjectType.CreateWithFullyQualifiedTypeId(contextItemJson.Value<string>("targetObjectType"));
                    parentDataObjectContextItemDefinition.LinkAttribute = contextItemJson.Value<string>("linkAttribute");
                    // Level stays null when the key is absent, so "not given" can be told apart
                    // from an explicit level.
                    parentDataObjectContextItemDefinition.Level = contextItemJson["level"]?.Value<int>();
                }
                else if (contextItemType is LastUsedMassDataContextItemDefinition lastUsedMassDataContextItemDefinition)
                {
                    lastUsedMassDataContextItemDefinition.Query = LoadQuery(contextItemJson.Value<JObject>("query"), lastUsedMassDataContextItemDefinition.ObjectType);
                    lastUsedMassDataContextItemDefinition.Summary = SummaryLoader.Load(contextItemJson.Value<JObject>("summary"));
                    lastUsedMassDataContextItemDefinition.Title = contextItemJson.Value<string>("title");
                    lastUsedMassDataContextItemDefinition.Table = LoadTable(contextItemJson.Value<JObject>("table"));
                }
                else if (contextItemType is DossierMassDataContextItemDefinition dossierMassDataContextItemDefinitionDefinition)
                {
                    // Null when either the "dossier" object or its "visibleTypes" array is
                    // missing.
                    dossierMassDataContextItemDefinitionDefinition.VisibleTypes = LoadDossierFilters(contextItemJson.Value<JObject>("dossier"));
                }
                else if (contextItemType is DependentParentDataObjectContextItemDefinition dependentParentDataObjectContextItemDefinition)
                {
                    dependentParentDataObjectContextItemDefinition.SourceContextItemName = contextItemJson.Value<string>("context");
                    dependentParentDataObjectContextItemDefinition.TargetObjectType = ObjectType.CreateWithFullyQualifiedTypeId(contextItemJson.Value<string>("targetObjectType"));
                }
                else if (contextItemType is DependentDataObjectsContextItemDefinition dependentDataObjectsContextItemDefinition)
                {
                    dependentDataObjectsContextItemDefinition.SourceContextItemName = contextItemJson.Value<string>("source");
                }
                else if (contextItemType is AggregationContextItemDefinition aggregationContextItemDefinition)
                {
                    aggregationContextItemDefinition.SourceContextItemName = contextItemJson.Value<string>("source");
                    // An unrecognised or missing aggregation function skips the whole item. The
                    // source name set just above is then discarded, and no entry is added to the
                    // context.
                    var aggregationFunction = contextItemJson.Value<string>("function").ToEnumValue<AggregationFunction?>();
                    if (!aggregationFunction.HasValue)
                    {
                        continue;
                    }

                    aggregationContextItemDefinition.Function = aggregationFunction.Value;
                    aggregationContextItemDefinition.FieldName = (FieldName)contextItemJson.Value<string>("field");
                    aggregationContextItemDefinition.GroupByFieldName = (FieldName)contextItemJson.Value<string>("groupBy");
                    aggregationContextItemDefinition.Groups = LoadAggregationGroups(contextItemJson.Value<JObject>("groupDefinitions"));
                    // Granularity is nullable and stays null when the string does not convert to a
                    // known value.
                    aggregationContextItemDefinition.Granularity = contextItemJson.Value<string>("granularity").ToEnumValue<AggregationDateGroupingGranularity?>();
                }

                contextDefinition.Add(contextEntryDefinition);
            }

            return contextDefinition;
        }

        private ContextItemDefinition GetContextItemByType(JToken contextItemJson)
        {
            // Both strings go to the factory, which decides which definition subtype to return;
            // objectType is built even for types that may not use it.
            var type = contextItemJson.Value<string>("type");
            var objectType = ObjectType.CreateWithFullyQualifiedTypeId(contextItemJson.Value<string>("objectType"));
            return ContextItemDefinitionFactory.CreateContextItem(type, objectType);
        }

        /// <summary>
        /// Parses a constraint tree recursively. Example:
        /// {"type":"AND","left":{"type":"FIELD_MATCH",...},"right":{"type":"FIELD_MATCH",...}}
        /// becomes a LogicConstraintDefinition(And, left, right). A null object, an empty type, or
        /// an unknown type (logged) yields null.
        /// </summary>
        private ConstraintDefinition LoadConstraint(JObject jsonConstraint)
        {
            var constraintType = jsonConstraint?.Value<string>("type");
            if (string.IsNullOrEmpty(constraintType))
            {
                return null;
            }

            if (constraintType.Equals("FIELD_MATCH"))
            {
                return LoadFieldMatchDefinition(jsonConstraint);
            }

            if (constraintType.Equals("AND") || constraintType.Equals("OR"))
            {
                // Type matching is ordinal and case-sensitive, so "and" falls through to the
                // unknown-type warning.
                return LoadLogicConstraint(constraintType, jsonConstraint);
            }

            Logger.Warn($"Unknown constraint type: {constraintType}");
            return null;
        }

        /// <summary>
        /// Each side is loaded through LoadConstraint, so either child can be null when its JSON is
        /// missing or not recognised; the logic node is built anyway.
        /// </summary>
        private ConstraintDefinition LoadLogicConstraint(string constraintType, JObject jsonConstraint)
        {
            return new LogicConstraintDefinition(
                LoadLogicConstraintOperator(constraintType),
                LoadConstraint(jsonConstraint.Value<JObject>("left")),
                LoadConstraint(jsonConstraint.Value<JObject>("right")));
        }

        private LogicConstraintOperator LoadLogicConstraintOperator(string value)
        {
            // Any value other than "OR" maps to And; only "AND" or "OR" reach this method.
            return value.Equals("OR") ? LogicConstraintOperator.Or : LogicConstraintOperator.And;
        }

        /// <summary>
        /// The operator is checked first: an unknown operator makes the whole field match null.
        /// After that, value_type "LITERAL" picks the null-comparison path, and every other
        /// value_type, including a missing one, picks the typed-value path.
        /// </summary>
        private ConstraintDefinition LoadFieldMatchDefinition(JObject jsonConstraint)
        {
            var operatorString = jsonConstraint.Value<string>("operator");
            var matchOperator = FieldComparisonConstraintOperatorFromString(operatorString);
            if (matchOperator == null)
            {
                return null;
            }

            var field = jsonConstraint.Value<string>("field");
            var valueType = jsonConstraint.Value<string>("value_type");
            if (valueType == "LITERAL")
            {
                return LoadFieldLiteralConstraintDefinition((FieldName)field, matchOperator.Value, jsonConstraint);
            }

            return LoadFieldValueConstraintDefinition((FieldName)field, matchOperator.Value, valueType, jsonConstraint);
        }

        /// <summary>
        /// Reads "value" with the CLR type that value_type names. Any other or missing value_type
        /// falls back to reading it as a string, so "value":5 with value_type "INTEGER" becomes the
        /// string "5".
        /// </summary>
        private FieldComparisonConstraintDefinition LoadFieldValueConstraintDefinition(FieldName fieldName, FieldComparisonConstraintOperator matchOperator, string valueType, JObject jsonConstraint)
        {
            switch (valueType)
            {
                case "BOOLEAN":
                    return new FieldValueComparisonConstraintDefinition(fieldName, matchOperator, jsonConstraint.Value<bool>("value"));
                case "LONG":
                    return new FieldValueComparisonConstraintDefinition(fieldName, matchOperator, jsonConstraint.Value<long>("value"));
                case "DECIMAL":
                    return new FieldValueComparisonConstraintDefinition(fieldName, matchOperator, jsonConstraint.Value<decimal>("value"));
                default:
                    return new FieldValueComparisonConstraintDefinition(fieldName, matchOperator, jsonConstraint.Value<string>("value"));
            }
        }

        /// <summary>
        /// "NULL" is the only literal supported, giving a field-is-null (or not-null) comparison
        /// depending on the operator; any other literal is logged and becomes null.
        /// </summary>
        private FieldComparisonConstraintDefinition LoadFieldLiteralConstraintDefinition(FieldName fieldName, FieldComparisonConstraintOperator matchOperator, JObject jsonConstraint)
        {
            var literalString = jsonConstraint.Value<string>("value");
            if (literalString == "NULL")
            {
                return new FieldNullComparisonConstraintDefinition(fieldName, matchOperator);
            }

            Logger.Warn($"Unsupported constraint field literal comparison type: {literalString}");
            return null;
        }

        /// <summary>
        /// A missing "operator" reaches the default branch too, so it is logged with an empty name
        /// and returns null.
        /// </summary>
        private FieldComparisonConstraintOperator? FieldComparisonConstraintOperatorFromString(string operatorString)
        {
            switch (operatorString)
            {
                case "EQUAL":
                    return FieldComparisonConstraintOperator.Equal;
                case "NOT_EQUAL":
                    return FieldComparisonConstraintOperator.NotEqual;
                default:
                    Logger.Warn($"Unknown constraint field comparison type: {operatorString}");
                    return default(FieldComparisonConstraintOperator?);
            }
        }

        /// <summary>
        /// Returns null when the item has no "query". Otherwise missing "filter", "ordering" or
        /// "teamFilter" parts are handed to the query loader as null.
        /// </summary>
        private ContextItemQueryDefinition LoadQuery(JObject jsonQuery, ObjectType objectType)
        {
            if (jsonQuery == null)
            {
                return null;
            }

            return new ContextItemQueryDefinition(
                _queryLoader.LoadFilter(jsonQuery.Value<JObject>("filter")),
                _queryLoader.LoadOrderBy(jsonQuery.Value<JArray>("ordering")),
                _queryLoader.LoadTeamFilter(jsonQuery.Value<JObject>("teamFilter"), objectType)
            );
        }

        private IReadOnlyCollection<ObjectType> LoadDossierFilters(JObject dossierJson)
        {
            if (dossierJson == null)
            {
                return null;
            }

            var visibleTypes = dossierJson.Value<JArray>("visibleTypes");
            if (visibleTypes == null)
            {
                return null;
            }

            // Each entry must be a string holding a fully qualified type id.
            return visibleTypes.Select(visibleType => ObjectType.CreateWithFullyQualifiedTypeId(visibleType.Value<string>())).ToArray();
        }

        /// <summary>
        /// Always returns a table definition, even when "table" or "columns" is absent, in which
        /// case the column sequence is null. Null or empty column names are filtered out, and the
        /// sequence is passed on deferred, not materialised into a list.
        /// </summary>
        private ContextItemTableDefinition LoadTable(JObject tableJson)
        {
            var columns = tableJson?.Value<JArray>("columns")?.Select(field => field.Value<string>()).Where(field => !string.IsNullOrEmpty(field)).Select(field => new FieldName(field));
            return new ContextItemTableDefinition(columns);
        }

        /// <summary>
        /// Iterates the properties of "groupDefinitions" in JSON order; each property name becomes
        /// a group. Example: {"open":{"label":"Open","color":"#00ff00"}} yields a group "open" with
        /// that label, the parsed color and a filter from "where", if present.
        /// </summary>
        private IReadOnlyList<AggregationGroupDefinition> LoadAggregationGroups(JObject groupsJson)
        {
            if (groupsJson == null)
            {
                return null;
            }

            var aggregationGroups = new List<AggregationGroupDefinition>();
            foreach (var aggregationGroup in groupsJson)
            {
                var groupName = aggregationGroup.Key;
                if (!string.IsNullOrEmpty(groupName))
                {
                    aggregationGroups.Add(new AggregationGroupDefinition(groupName)
                    {
                        Label = aggregationGroup.Value?.Value<string>("label") ?? string.Empty,
                        Color = LoadColor(aggregationGroup.Value?.Value<string>("color")),
                        Where = _queryLoader.LoadFilter(aggregationGroup.Value?.Value<JObject>("where"))
                    });
                }
            }

            return aggregationGroups;
        }

        /// <summary>
        /// Builds one StateDefinition per JSON state, keyed by mode. ToDictionary throws on a
        /// repeated key, so two states with the same mode fail the load. Two modes that
        /// FormStateConverter cannot read also count, since both fall back to default(FormState).
        /// </summary>
        private IDictionary<FormState, StateDefinition> LoadStates(string inAppId, JToken jsonStates, IFormHeaderDefinition defaultHeader)
        {
            if (jsonStates == null)
            {
                return null;
            }

            return jsonStates
                .Select(
                    jsonState => new StateDefinition
                    {
                        Mode = FormStateConverter.FromString(jsonState.Value<string>("mode")) ?? default(FormState),
                        Content = LoadContent(inAppId, jsonState.Value<JToken>("content")),
                        FixedContent = LoadContent(inAppId, jsonState.Value<JToken>("fixedContent")),
                        AdditionalContent =
                            LoadAdditionalContent(inAppId, jsonState.Value<JToken>("additionalContent")),
                        Header = LoadStateHeader(inAppId, jsonState.Value<JObject>("header"), defaultHeader),
                        Padding = LoadPadding(jsonState.Value<string>("padding")),
                    }).ToDictionary(state => state.Mode);
        }

        private IFormHeaderDefinition LoadStateHeader(string inAppId, JObject jsonHeader, IFormHeaderDefinition defaultHeader)
        {
            return jsonHeader != null ? LoadHeader(inAppId, jsonHeader) : defaultHeader;
        }

        /// <summary>
        /// Only "none", in any casing, turns padding off; any other value, or a missing one, gives
        /// default padding.
        /// </summary>
        private FormPadding LoadPadding(string paddingValue)
        {
            return string.Equals(paddingValue, "none", StringComparison.OrdinalIgnoreCase)
                ? FormPadding.None
                : FormPadding.Default;
        }

        /// <summary>
        /// The single route to the widget loader for headers, content and each additional-content
        /// element; a missing token gives null without calling the loader.
        /// </summary>
        private IBaseWidgetDefinition LoadContent(string inAppId, JToken jsonContent)
        {
            return jsonContent != null ? _widgetLoader.Load(inAppId, jsonContent) : null;
        }

        private IReadOnlyCollection<IBaseWidgetDefinition> LoadAdditionalContent(string inAppId, JToken jsonAdditionalContent)
        {
            // Anything other than a JSON array, including a single object, is ignored as a whole
            // and gives null rather than an empty list.
            if (jsonAdditionalContent == null || jsonAdditionalContent.Type != JTokenType.Array)
            {
                return null;
            }

            var additionalContent = new List<IBaseWidgetDefinition>();
            foreach (var value in (JArray)jsonAdditionalContent)
            {
                var definition = LoadContent(inAppId, value);
                if (definition != null)
                {
                    additionalContent.Add(definition);
                }
            }

            return additionalContent;
        }

        /// <summary>
        /// Returns null when "events" is missing. Otherwise it returns a container that may be
        /// empty, because handlers that fail to load are left out.
        /// </summary>
        private FormEventsDefinition LoadEvents(JArray eventsJson)
        {
            if (eventsJson == null)
            {
                return null;
            }

            var events = new FormEventsDefinition();
            foreach (var eventJson in eventsJson)
            {
                var eventHandler = LoadEventHandlerDefinition(eventJson);
                if (eventHandler != null)
                {
                    events.Handlers.Add(eventHandler);
                }
            }

            return events;
        }

        /// <summary>
        /// A handler needs both a non-empty handler URI and an event name that converts to
        /// FormEventType. Edit and Apply need nothing else, Change also needs arguments, and any
        /// other event type gives null.
        /// </summary>
        private FormEventHandlerDefinition LoadEventHandlerDefinition(JToken eventJson)
        {
            var handlerUri = eventJson.Value<string>("handler");
            var eventType = eventJson.Value<string>("eventName").ToEnumValue<FormEventType?>();
            if (!eventType.HasValue || string.IsNullOrEmpty(handlerUri))
            {
                return null;
            }

            switch (eventType.Value)
            {
                case FormEventType.Edit:
                    return new FormEventHandlerDefinition(FormEventType.Edit, handlerUri);
                case FormEventType.Change:
                    return LoadChangeEventHandler(handlerUri, eventJson);
                case FormEventType.Apply:
                    return new FormEventHandlerDefinition(FormEventType.Apply, handlerUri);
            }

            return null;
        }

        /// <summary>
        /// A change event with no "arguments" key is dropped as a whole, but an empty arguments
        /// array still creates a handler, with no arguments.
        /// </summary>
        private FormChangeEventHandlerDefinition LoadChangeEventHandler(string eventHandler, JToken eventJson)
        {
            var eventArgumentsJson = eventJson["arguments"];
            if (eventArgumentsJson == null)
            {
                return null;
            }

            var arguments = LoadChangeEventArguments(eventArgumentsJson);
            return new FormChangeEventHandlerDefinition(eventHandler, arguments);
        }

        /// <summary>
        /// An iterator: arguments are parsed lazily, only when the handler definition enumerates
        /// them, not while Load runs. Entries missing type or ref, or with an unrecognised type,
        /// are skipped.
        /// </summary>
        private IEnumerable<FormChangeEventArgument> LoadChangeEventArguments(JToken eventArgumentsJson)
        {
            foreach (var argumentJson in eventArgumentsJson)
            {
                var type = argumentJson.Value<string>("type");
                var reference = argumentJson.Value<string>("ref");
                if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(reference))
                {
                    continue;
                }

                var changeType = type.ToEnumValue<FormChangeEventArgumentType?>();
                if (!changeType.HasValue)
                {
                    continue;
                }

                switch (changeType)
                {
                    case FormChangeEventArgumentType.Field:
                        // A Field argument wraps the reference as a field property, and a
                        // ContextItem argument wraps it as a data-object context item property;
                        // other enum values yield nothing.
                        var field = new FieldProperty(reference);
                        yield return FormChangeEventArgument.CreateFieldArgument(field);
                        break;
                    case FormChangeEventArgumentType.ContextItem:
                        var contextItem = new DataObjectContextItemProperty(reference);
                        yield return FormChangeEventArgument.CreateContextItemArgument(contextItem);
                        break;
                }
            }
        }

        /// <summary>
        /// Null when the app has no "scriptModules". Hash and ref may each be null, and the names
        /// list never is: a missing array gives an empty list, and null or empty names are removed.
        /// </summary>
        private ScriptingModuleBundleDefinition LoadScriptModules(JToken scriptModulesJson)
        {
            if (scriptModulesJson == null)
            {
                return null;
            }

            var bundleHash = scriptModulesJson.Value<string>("hash");
            var bundleRef = scriptModulesJson.Value<string>("ref");
            var names = scriptModulesJson.Value<JArray>("names")?.Select(name => name.Value<string>()).Where(name => !string.IsNullOrEmpty(name)).AsEnumerable() ?? Enumerable.Empty<string>();

            return new ScriptingModuleBundleDefinition(bundleRef, bundleHash, names.ToList());
        }

        /// <summary>
        /// Returns null for a missing or unparseable color string; the default value assigned first
        /// is replaced by whatever TryParse writes out.
        /// </summary>
        private Color? LoadColor(string colorValue)
        {
            var color = default(Color);
            return Color.TryParse(colorValue, out color) ? color : (Color?)null;
        }
    }
}
