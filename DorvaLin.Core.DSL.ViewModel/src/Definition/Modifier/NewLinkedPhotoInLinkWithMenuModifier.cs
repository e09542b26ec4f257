/*
 * Adds a camera command beside link-to-document in form headers, but only when the
 * link-to-document command exists and the server's own linked-photo command does not. It first
 * registers a visible placeholder command and the internal command it delegates to. It then visits
 * the distinct headers of each form whose context has a data-object item. Default headers get the
 * placeholder appended to their Actions, and configurable headers get a button in their
 * "linkWithMenu" list. Both commands are registered even when no header ends up changed.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    /// <summary>
    /// Adds a linked-photo command beside link-to-document in the headers of forms with a
    /// data-object context. It is skipped when the server already defines its own linked-photo
    /// command.
    /// </summary>
    [DefinitionModifierAttribute]
    public class NewLinkedPhotoInLinkWithMenuModifier: DefinitionModifierBase
    {
        private const string COMMANDID_LINK_TO_DOCUMENT = "smartdesign.document.linkToDocument";
        private const string COMMANDID_LINK_TO_PHOTO_PLACEHOLDER = "dorvalin.internal.linkedToPhotoPlaceholder";
        private const string COMMANDID_NEW_LINKED_PHOTO = "dorvalin.internal.new_linked_photo";
        /// <summary>
        /// This id is only checked as a reason to skip; this class never registers it.
        /// </summary>
        private const string COMMANDID_NEW_LINKED_PHOTO_SD = "smartdesign.document.mobile_new_linked_photo";

        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            // For example, if both linkToDocument and mobile_new_linked_photo are defined, the
            // method returns and nothing is registered or inserted.
            if (!craftyAppDefinitions.Commands.ContainsKey(COMMANDID_LINK_TO_DOCUMENT) || craftyAppDefinitions.Commands.ContainsKey(COMMANDID_NEW_LINKED_PHOTO_SD))
                return;

            CreateLinkToPhotoCommand(craftyAppDefinitions);

            // Forms with a null Context are dropped, because the null-conditional call yields
            // null. Distinct works per form, so a header object shared by several states of one
            // form is visited once, but a header shared by two forms is visited once for each
            // form.
            foreach (var formHeaderDefinition in craftyAppDefinitions.InApps.Values
                .Where(inApp => inApp.Forms != null)
                .SelectMany(inApp => inApp.Forms.Values)
                .Where(form => form.States != null && form.Context?.GetItemsOfType<DataObjectContextItemDefinition>().FirstOrDefault() != null).SelectMany(form =>
                    form.States.Values.Select(state => state.Header).Distinct()))
            {
                // A header that implements both interfaces takes only the default branch. Null
                // headers and other header kinds match neither branch and are left alone.
                if (formHeaderDefinition is IDefaultHeaderDefinition)
                {
                    InsertIntoDefaultHeader((IDefaultHeaderDefinition)formHeaderDefinition);
                }
                else if (formHeaderDefinition is IConfigurableFormHeaderDefinition)
                {
                    InsertIntoConfigurableHeader((IConfigurableFormHeaderDefinition)formHeaderDefinition);
                }
            }
        }

        private void InsertIntoDefaultHeader(IDefaultHeaderDefinition headerDefinition)
        {
            // Unlike the new-photo modifier, this searches Actions rather than ActionDefaults.
            var linkToDocumentCommand = headerDefinition?.Actions?
                .OfType<CommandProperty>()
                .FirstOrDefault(action => action.Id == COMMANDID_LINK_TO_DOCUMENT);
            // A header whose Actions list is null, or lacks link-to-document, is left unchanged.
            if (linkToDocumentCommand == null)
                return;

            var linkToPhotoCommand = new CommandProperty(COMMANDID_LINK_TO_PHOTO_PLACEHOLDER, linkToDocumentCommand.ParentContributionPointId, linkToDocumentCommand.Context?.Clone());
            // The placeholder goes at the end of Actions, not directly after the link-to-document
            // entry.
            headerDefinition.Actions.Add(linkToPhotoCommand);
        }

        private void InsertIntoConfigurableHeader(IConfigurableFormHeaderDefinition headerDefinition)
        {
            // Only the first right-aligned toolbar and its first item list with contribution point
            // "linkWithMenu" are examined. Other toolbars are never changed.
            var linkWithMenu = headerDefinition
                    .Children.OfType<IToolbarDefinition>()
                    .FirstOrDefault(toolbar => toolbar.Alignment == Alignment.RIGHT)?
                    .Children.OfType<IToolbarItemListDefinition>().FirstOrDefault(item => item.ContributionPointId == "linkWithMenu");

            // This returns when no right toolbar or menu is found, or when the menu has no button
            // whose command id is link-to-document. Buttons with a null Command are passed over.
            if(linkWithMenu?.Children.OfType<IToolbarCommandButtonDefinition>().FirstOrDefault(button => button.Command?.Id == COMMANDID_LINK_TO_DOCUMENT) == null)
                return;
         
            // Unlike the default-header case, this button's command carries only the id, with no
            // contribution point or context.
            var newLinkedPhotoCommand = new ToolbarCommandButtonDefinition
            {
                Command = new CommandProperty(COMMANDID_LINK_TO_PHOTO_PLACEHOLDER)
            };
            // The button is appended after all existing menu entries.
            linkWithMenu.Children.Add(newLinkedPhotoCommand);
        }

        private void CreateLinkToPhotoCommand(ICraftyAppDefinitions craftyAppDefinitions)
        {
            // With default headers the long label is used, otherwise the short one.
            var photoLabel = InAppDefinitionUtils.UsesDefaultHeaders(craftyAppDefinitions)
                ? Strings.AddPhotoCommandLabel
                : Strings.AddPhotoCommandLabelShort;

            // The visible placeholder command delegates to the internal linked-photo command and
            // passes "DOCUMENT" as typeToCreate.
            var newPhotoCommand = new CommandDefinition("dorvalin.internal",
                COMMANDID_LINK_TO_PHOTO_PLACEHOLDER)
            {
                Label = photoLabel,
                InGroupLabel = Strings.AddPhotoCommandLabelShort,
                Style = CommandStyle.InGroup,
                Icon = CrossCraftyCommandIcons.GetMobileInternalIcon("camera"),
                Delegate = COMMANDID_NEW_LINKED_PHOTO,
                Parameters = new CommandParametersDefinition(new Dictionary<string, object>
                {
                    {"typeToCreate", "DOCUMENT"}
                })
            };
            // The indexer overwrites any command already registered under this id.
            craftyAppDefinitions.Commands[newPhotoCommand.Id] = newPhotoCommand;

            // The delegate target is registered as a bare command, so the placeholder's delegate
            // id resolves to a defined command.
            var innerCommand = new CommandDefinition("dorvalin.internal", COMMANDID_NEW_LINKED_PHOTO);
            craftyAppDefinitions.Commands[innerCommand.Id] = innerCommand;
        }
    }
}
