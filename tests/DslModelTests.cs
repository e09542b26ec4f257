/*
 * Tests that app-definition JSON is parsed into typed definitions, plus nearby lookups on object
 * types, schema fields and built-in definitions. App builds one app holding a single form, command
 * and intent, with the caller's widget JSON set as the form's read-state content. Parse runs that
 * text through CraftyDefinitionsParser without a session. The tests then read the result through
 * InApps, Commands, Intents and AppNetwork. The last test instead takes its JSON from a product
 * assembly and feeds it to the same parser.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.FieldGroup;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity.Crafty;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using System.Reflection;
using DorvaLin.Core.Base.Interface;
using Xunit;

namespace DorvaLin.Tests
{
    public class DslModelTests
    {
        /// <summary>
        /// Wraps the text in a single CraftyAppsJson with a fixed ETag and passes null for both the
        /// session and the parser's second argument; JArray.Parse throws at once if the text is not
        /// a JSON array.
        /// </summary>
        private static CraftyDefinitions Parse(string appsJson)
        {
            var parser = new CraftyDefinitionsParser((ISession) null);
            return parser.Parse(new[] { new CraftyAppsJson { ETag = "e1", Apps = JArray.Parse(appsJson) } }, null);
        }

        /// <summary>
        /// formContent is pasted into the text unquoted, so it must itself be a JSON object.
        /// Json.NET accepts the single-quoted strings used here. The one intent serves as both the
        /// navigation initialization and the internal transition to the Contacts form, so
        /// InitialIntent and InternalTransitions both have something to resolve.
        /// </summary>
        private static string App(string formContent)
        {
            return @"[{
                'id': 'smartdesign.test', 'name': 'Test', 'color': '#FF336699',
                'forms': [ { 'id': 'smartdesign.test.Contacts', 'states': [ { 'mode': 'read', 'content': " + formContent + @" } ] } ],
                'commands': [ { 'id': 'smartdesign.test.save', 'label': 'Save', 'style': 'icon', 'parameters': { 'typeToCreate': 'DOCUMENT', 'limit': 5 } } ],
                'intents': [ { 'id': 'smartdesign.test.OpenContact', 'mode': 'edit', 'pagesToKeep': 1 } ],
                'navigation': {
                    'initialization': 'smartdesign.test.OpenContact',
                    'internal': [ { 'intent': 'smartdesign.test.OpenContact', 'form': 'smartdesign.test.Contacts' } ] }
            }]";
        }

        [Fact]
        public void AppWithAListAFormAndCommandsIsParsedIntoDefinitions()
        {
            // The second child names a widget type the parser does not know, so the test can show
            // that it is dropped without failing the whole parse.
            var definitions = Parse(App(@"{
                'definitionFullName': 'smartdesign.base.VerticalLayout',
                'children': [
                    { 'definitionFullName': 'smartdesign.base.List', 'name': 'contacts', 'caption': 'Contacts',
                      'dataSource': 'contactList', 'hideNoEntriesFoundCaption': true, 'visibility': false,
                      'entryAction': { 'intent': 'smartdesign.test.OpenContact', 'mode': 'edit' } },
                    { 'definitionFullName': 'smartdesign.base.NoSuchWidget' } ] }"));

            var app = definitions.InApps["smartdesign.test"];
            Assert.Equal("Test", app.Name.Value);
            var form = app.Forms["smartdesign.test.Contacts"];
            var layout = Assert.IsType<VerticalLayoutDefinition>(form.States[FormState.Read].Content);
            // The unknown widget is left out; the known one loads with all its properties.
            var list = Assert.IsType<ListDefinition>(Assert.Single(layout.Children));
            Assert.Equal("contacts", list.Name);
            Assert.Equal("Contacts", list.Caption.Value);
            Assert.Equal("contactList", list.DataSource.ContextItemName);
            Assert.True(list.HideNoEntriesFoundCaption);
            // A boolean visibility is stored as a ConditionIdProperty whose Id is the literal text
            // "false", not as a bool.
            Assert.Equal("false", Assert.IsType<ConditionIdProperty>(list.Visibility).Id);
            var entryAction = Assert.IsType<IntentProperty>(list.EntryAction);
            Assert.Equal("smartdesign.test.OpenContact", entryAction.Id);
            Assert.Equal(FormState.Edit, entryAction.Mode);

            var command = definitions.Commands["smartdesign.test.save"];
            Assert.Equal("smartdesign.test", command.InAppId);
            Assert.Equal("Save", command.Label.Value);
            Assert.Equal(CommandStyle.Icon, command.Style);
            // Only the string parameter is checked; the numeric 'limit' is parsed but not
            // asserted.
            Assert.Equal("DOCUMENT", command.Parameters.GetValue("typeToCreate"));

            var intent = definitions.Intents["smartdesign.test.OpenContact"];
            Assert.Equal(FormState.Edit, intent.Mode);
            Assert.Equal(1, intent.PagesToKeep);
            Assert.Equal("smartdesign.test.OpenContact", app.InitialIntent.Id);
            Assert.Equal("smartdesign.test.Contacts", Assert.Single(app.InternalTransitions).TargetFormId);
            // Without an app network every standalone app is offered at the root.
            Assert.Equal("smartdesign.test", Assert.Single(definitions.AppNetwork.Root.Children).Id);
        }

        [Fact]
        public void TranslationAndColourPropertiesResolveTheirValues()
        {
            // Five children cover each case: a $-prefixed translation key, plain text, a valid
            // colour, text that is not a colour, and a script object in place of a colour string.
            var definitions = Parse(App(@"{
                'definitionFullName': 'smartdesign.base.VerticalLayout',
                'children': [
                    { 'definitionFullName': 'smartdesign.base.FieldGroup', 'caption': '$DossierCaption' },
                    { 'definitionFullName': 'smartdesign.base.FieldGroup', 'caption': 'Plain text' },
                    { 'definitionFullName': 'smartdesign.base.Badge', 'color': '#FF336699' },
                    { 'definitionFullName': 'smartdesign.base.Badge', 'color': 'no colour' },
                    { 'definitionFullName': 'smartdesign.base.Badge', 'color': { 'type': 'script', 'source': 'return \'#FF000000\';', 'inputs': [ 'STATUS' ] } } ] }"));

            var children = ((VerticalLayoutDefinition) definitions.InApps["smartdesign.test"].Forms["smartdesign.test.Contacts"].States[FormState.Read].Content).Children;
            var translated = ((FieldGroupDefinition) children[0]).Caption;
            Assert.Equal("$DossierCaption", translated.Value);
            Assert.Equal(Strings.DossierCaption, translated.TranslationValue);
            Assert.Equal("Plain text", ((FieldGroupDefinition) children[1]).Caption.TranslationValue);

            // The expected colour comes from the same Color.TryParse, so the comparison does not
            // depend on how Color stores its channels.
            Assert.True(Color.TryParse("#FF336699", out var expected));
            var colour = ((BadgeDefinition) children[2]).Color;
            Assert.False(colour.ContainsScript);
            Assert.True(colour.StaticValue.IsValid);
            Assert.Equal(expected, colour.StaticValue.Value);
            // An unparseable colour string does not fail the parse; it yields a StaticValue whose
            // IsValid is false.
            Assert.False(((BadgeDefinition) children[3]).Color.StaticValue.IsValid);
            var scripted = ((BadgeDefinition) children[4]).Color;
            Assert.True(scripted.ContainsScript);
            // The script's 'inputs' array becomes a ScriptGlobalInputsProperty holding each name
            // as an Id.
            Assert.Equal("STATUS", Assert.Single(Assert.IsType<ScriptGlobalInputsProperty>(scripted.Script.Inputs).Ids));
            // The app's own 'color' in App uses the same text as the first badge, so both resolve
            // to one value.
            Assert.Equal(expected, definitions.InApps["smartdesign.test"].Color);
        }

        [Fact]
        public void MalformedDefinitionIsReportedAsDslParseException()
        {
            // A state must be an object; the parser wraps the failure of any loader.
            var exception = Assert.Throws<DslParseException>(() => Parse(App("{}").Replace("'states': [ {", "'states': [ 'read', {")));
            // The Replace puts a bare string ahead of the state object. The test requires the
            // original loader error to survive as InnerException.
            Assert.NotNull(exception.InnerException);
        }

        [Fact]
        public void ObjectTypesResolveToTheirDefinitionAndAnUnknownTypeIsReportedAsNotFound()
        {
            var repository = new ObjectTypeDefinitionRepository();
            repository.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            repository.TryGetObjectTypeDefinition((ObjectTypeName) "ADDRESS", out IObjectTypeDefinition address);

            // Lookup with the lower-case "address" still returns the same instance, so name lookup
            // here ignores case.
            Assert.Same(address, repository.ResolveByObjectTypeName("address"));
            Assert.Same(address, repository.ResolveByObjectType(address.ObjectType));
            // A type that was never configured throws rather than returning null.
            Assert.Throws<DefinitionNotFoundException>(() => repository.ResolveByObjectTypeName("APPOINTMENT"));
        }

        [Theory]
        [InlineData("INTSUGGEST", PossibleValueCardinality.ZeroToOne)]
        [InlineData("STRINGLISTSUGGEST", PossibleValueCardinality.ZeroToN)]
        public void SchemaSuggestedValuesGiveSingleOrMultipleCardinalityByType(string typeName, PossibleValueCardinality expected)
        {
            // Two suggested values. Only the field type name differs between cases: INTSUGGEST
            // gives ZeroToOne, STRINGLISTSUGGEST gives ZeroToN, and both keep 2 possible values.
            var suggested = new SuggestedValues { new PossibleValue(1), new PossibleValue(2) };
            // Every optional FieldDescription argument is null or neutral, so only type name,
            // right and suggested values can affect the result.
            var field = new FieldDefinition(new FieldDescription((FieldName) "CATEGORY", typeName, null, null, FieldRight.Full, null, null,
                suggested, null, null, null, null, null, FormatOption.NONE, null, null, null, null, null, null, null, null, null, null));

            Assert.Equal(expected, field.PossibleValueCardinality);
            Assert.Equal(2, field.PossibleValues.Count());
        }

        /// <summary>
        /// Only CrossProductAssembly can be set; every other assembly is null or empty, so the
        /// serializer has just that one assembly to search.
        /// </summary>
        private class ProductAssemblies : IAssemblyRepository
        {
            public Assembly CrossCoreAssembly => null;
            public Assembly CrossProductAssembly { get; set; }
            public Assembly PlatformCoreAssembly => null;
            public Assembly PlatformProductAssembly => null;
            public Assembly[] AppConstructAssemblies => new Assembly[0];
        }

        [Fact]
        public void BuiltInDefinitionsLoadFromTheProductAssemblyAndParse()
        {
            // Assembly.Load throws if the named assembly cannot be found, so the test needs it to
            // be loadable from the test run.
            var serializer = new DefinitionJsonSerializer(new ProductAssemblies
            {
                CrossProductAssembly = Assembly.Load("DorvaLin.CrossApp.gW")
            });

            // The JSON resource is read from the product assembly by its file name. Apps must be
            // filled in for the parse on the next line to have input.
            var internalApps = serializer.SerializeJsonDefinition("internal.json");

            Assert.NotNull(internalApps.Apps);
            // The test only passes if the built-in definitions parse without a DslParseException;
            // it does not check their content.
            var definitions = new CraftyDefinitionsParser((ISession) null).Parse(new[] { internalApps }, null);
            Assert.NotNull(definitions);
        }
    }
}
