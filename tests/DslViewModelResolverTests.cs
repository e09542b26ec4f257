/*
 * Checks which view model type WidgetViewModelTypeResolver returns for each widget definition,
 * covering list, parents, report and summary definitions, scripted fields chosen by their
 * OutputType, and a null result for a null definition or a bare BaseWidgetDefinition.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.Parents;
using DorvaLin.Core.DSL.Model.Widget.Definition.Report;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.ViewModel;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary;
using Xunit;

namespace DorvaLin.Tests
{
    public class DslViewModelResolverTests
    {
        [Fact]
        public void TypeResolver_MapsEachDefinitionToTheViewModelOfTheBuiltVersion()
        {
            var resolver = new WidgetViewModelTypeResolver();

            // A derived definition is tested before its base.
            Assert.Equal(typeof(MapViewsListViewModel), resolver.Resolve(new MapViewsListDefinition()));
            // The base list definition still resolves to its own view model, not to the map
            // variant.
            Assert.Equal(typeof(ViewsListViewModel), resolver.Resolve(new ViewsListDefinition()));

            Assert.Equal(typeof(PrimaryLinkedParentsListViewModel), resolver.Resolve(new PrimaryLinkedParentsListDefinition()));
            Assert.Equal(typeof(LinkHierarchyViewModel), resolver.Resolve(new LinkHierarchyDefinition()));
            Assert.Equal(typeof(ReportViewerViewModel), resolver.Resolve(new ReportViewerDefinition()));
            Assert.Equal(typeof(RecordSummaryViewModel), resolver.Resolve(new RecordSummaryDefinition()));
            // These two view models are named with their full namespaces because their namespaces
            // are not imported at the top of the file.
            Assert.Equal(typeof(DorvaLin.Core.DSL.ViewModel.Widget.Summary.Headline.HeadlineViewModel), resolver.Resolve(new HeadlineDefinition()));
            Assert.Equal(typeof(DorvaLin.Core.DSL.ViewModel.Widget.Summary.Progress.ScriptedProgressViewModel), resolver.Resolve(new ScriptedProgressDefinition()));

            // Scripted fields by their output type; any type without a case is shown as text.
            Assert.Equal(typeof(ScriptedCurrencyFieldViewModel), resolver.Resolve(new ScriptedFieldWidgetDefinition { OutputType = ScriptedFieldOutputType.Currency }));
            // The relative date-time output type maps to the date-time view model.
            Assert.Equal(typeof(ScriptedDateTimeFieldViewModel), resolver.Resolve(new ScriptedFieldWidgetDefinition { OutputType = ScriptedFieldOutputType.DateTimeWithRelative }));
            Assert.Equal(typeof(ScriptedStringFieldViewModel), resolver.Resolve(new ScriptedFieldWidgetDefinition { OutputType = ScriptedFieldOutputType.String }));

            // A null definition yields null rather than an exception.
            Assert.Null(resolver.Resolve(null));
            // A definition that matches no case also yields null, so callers of Resolve must be
            // ready for a missing type.
            Assert.Null(resolver.Resolve(new BaseWidgetDefinition()));
        }
    }
}
