/*
 * Adds the internal ShowDossierFilter command to the View header of one table form in the base app
 * once app definitions are loaded. The smartdesign.base.Table form is tried first, but only when
 * its View state has a default header. Otherwise smartdesign.base.DossierTable is used when its
 * View header is configurable. A default header receives the command as a view action default, and
 * a configurable header receives it as a toolbar button.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifier]
    public class DossierFilterCommandInTableFormModifier : DefinitionModifierBase
    {
        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            base.OnAppDefinitionsLoaded(craftyAppDefinitions);

            if (!craftyAppDefinitions.InApps.TryGetValue("smartdesign.base", out var baseServiceInAppDefinition))
            {
                return;
            }

            // When the Table form exists but its header is not a default header, the else branch
            // still tries DossierTable. At most one of the two forms is modified.
            if (baseServiceInAppDefinition.TryGetFormStateDefinition("smartdesign.base.Table", FormState.View, out var tableViewStateDefinition)
                && tableViewStateDefinition.Header is IDefaultHeaderDefinition tableHeaderDefinition)
            {
                InsertCommandIntoDefaultHeader(tableHeaderDefinition);
            }
            else if (baseServiceInAppDefinition.TryGetFormStateDefinition("smartdesign.base.DossierTable", FormState.View, out var tableDossierViewStateDefinition)
                     && tableDossierViewStateDefinition.Header is IConfigurableFormHeaderDefinition tableDossierHeaderDefinition)
            {
                InsertCommandIntoLegacyHeader(tableDossierHeaderDefinition);
            }
        }

        private void InsertCommandIntoDefaultHeader(IDefaultHeaderDefinition defaultHeaderDefinition)
        {
            // ViewActionDefaults may be null, so a list is created before appending. Existing
            // entries are kept, and the command goes last.
            if (defaultHeaderDefinition.ViewActionDefaults == null)
            {
                defaultHeaderDefinition.ViewActionDefaults = new List<ActionProperty>();
            }
            defaultHeaderDefinition.ViewActionDefaults.Add(
                new CommandProperty("dorvalin.internal.ShowDossierFilter"));
        }

        private void InsertCommandIntoLegacyHeader(IConfigurableFormHeaderDefinition legacyHeaderDefinition)
        {
            var selectColumnsDefinition = new ToolbarCommandButtonDefinition()
            {
                Command = new CommandProperty("dorvalin.internal.ShowDossierFilter")
            };

            // The button joins the first left-aligned toolbar. Only when the header has none is a
            // new left-aligned toolbar, holding just this button, added to the header's children.
            var leftAlignedToolbar = legacyHeaderDefinition.Children.OfType<IToolbarDefinition>()
                .FirstOrDefault(toolbar => toolbar.Alignment == Model.Widget.Definition.Abstract.Alignment.LEFT);
            if (leftAlignedToolbar != null)
            {
                leftAlignedToolbar.Children.Add(selectColumnsDefinition);
            }
            else
            {
                leftAlignedToolbar = new ToolbarDefinition()
                {
                    Alignment = Model.Widget.Definition.Abstract.Alignment.LEFT,
                    Children = { selectColumnsDefinition }
                };
                legacyHeaderDefinition.Children.Add(leftAlignedToolbar);
            }
        }
    }
}
