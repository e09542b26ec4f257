/*
 * Adds a "new photo" command wherever a form header offers the new-archive-document command. The
 * photo command is registered first. Then every header in every form state of every in-app is
 * visited. A default header gets the photo command appended to its ActionDefaults. A configurable
 * header gets a photo button appended to each toolbar container that directly holds an
 * archive-document button. For configurable headers, a per-instance list holds those containers
 * between the search and the insertion.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Definition.Modifier;
using DorvaLin.Core.Framework.Definition;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifierAttribute]
    public class NewPhotoMenuModifier : DefinitionModifierBase
    {
        private const string COMMANDID_NEW_DOCUMENT = "smartdesign.document.new_archive_document";
        private const string COMMANDID_NEW_PHOTO = "dorvalin.internal.new_photo";

        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            // Without the archive-document command, nothing is changed and the photo command is
            // not registered.
            if (!craftyAppDefinitions.Commands.ContainsKey(COMMANDID_NEW_DOCUMENT))
                return;

            CreateNewPhotoCommand(craftyAppDefinitions);

            // Distinct only removes repeats among one form's states. A header shared by two forms
            // is visited once per form, and null headers fail both type checks below.
            foreach (var formHeaderDefinition in craftyAppDefinitions.InApps.Values
                .Where(inApp => inApp.Forms != null)
                .SelectMany(inApp => inApp.Forms.Values)
                .Where(form => form.States != null).SelectMany(form =>
                    form.States.Values.Select(state => state.Header).Distinct()))
            {
                // Headers of any other type are left unchanged.
                if (formHeaderDefinition is IDefaultHeaderDefinition)
                {
                    InsertIntoDefaultHeader((IDefaultHeaderDefinition) formHeaderDefinition);
                }
                else if (formHeaderDefinition is IConfigurableFormHeaderDefinition)
                {
                    InsertIntoConfigurableHeader((IConfigurableFormHeaderDefinition) formHeaderDefinition);
                }
            }
        }

        private void CreateNewPhotoCommand(ICraftyAppDefinitions craftyAppDefinitions)
        {
            // Apps that use default headers get the long label and others get the short one, while
            // InGroupLabel is always short.
            var photoLabel = InAppDefinitionUtils.UsesDefaultHeaders(craftyAppDefinitions)
                ? Strings.AddPhotoCommandLabel
                : Strings.AddPhotoCommandLabelShort;
            var newPhotoCommand = new CommandDefinition("dorvalin.internal", COMMANDID_NEW_PHOTO)
            {
                Label = photoLabel,
                InGroupLabel = Strings.AddPhotoCommandLabelShort,
                Style = CommandStyle.InGroup,
                Icon = CrossCraftyCommandIcons.GetMobileInternalIcon("camera"),
            };
            craftyAppDefinitions.Commands[newPhotoCommand.Id] = newPhotoCommand;
        }

        private void InsertIntoDefaultHeader(IDefaultHeaderDefinition headerDefinition)
        {
            // Only the first matching CommandProperty is used. A null ActionDefaults, or one
            // without the command, adds nothing.
            var newArchiveDocumentCommand = headerDefinition?.ActionDefaults?
                .OfType<CommandProperty>()
                .FirstOrDefault(action => action.Id == COMMANDID_NEW_DOCUMENT);
            if (newArchiveDocumentCommand == null)
                return;

            // The photo command reuses the archive command's contribution point and takes its
            // context from Clone(), or null when the archive command has no context.
            var newPhotoCommand = new CommandProperty(COMMANDID_NEW_PHOTO, newArchiveDocumentCommand.ParentContributionPointId, newArchiveDocumentCommand.Context?.Clone());
            // The command is appended at the end of the list, not placed next to the archive
            // command.
            headerDefinition.ActionDefaults.Add(newPhotoCommand);
        }

        private void InsertIntoConfigurableHeader(IConfigurableFormHeaderDefinition headerDefinition)
        {
            // The list is shared across calls, so clearing it stops toolbars found in an earlier
            // header from getting another button.
            _toolbarsWithNewArchiveDocumentCommand.Clear();

            // Only top-level children that are toolbar containers are searched.
            foreach (var widget in headerDefinition.Children)
            {
                if (widget is IToolbarItemContainerDefinition definition)
                {
                    SearchToolbarsWithNewArchiveCommand(definition);
                }
            }
            // Buttons are added after the search ends, so no Children collection is changed while
            // it is being enumerated.
            AddNewPhotoCommands();
        }

        /// <summary>
        /// Holds the containers found by the current search, with one entry per matching
        /// archive-document button.
        /// </summary>
        private readonly List<IToolbarItemContainerDefinition> _toolbarsWithNewArchiveDocumentCommand = new List<IToolbarItemContainerDefinition>();

        private void AddNewPhotoCommands()
        {
            // Each entry gets one button. A container holding two archive buttons is listed twice
            // and so gets two photo buttons.
            foreach (var candidaeListDefinition in _toolbarsWithNewArchiveDocumentCommand)
            {
                var command = new ToolbarCommandButtonDefinition
                {
                    Command = new CommandProperty(COMMANDID_NEW_PHOTO)
                };
                candidaeListDefinition.Children.Add(command);
            }
        }

        /// <summary>
        /// Nested containers are searched recursively. The container recorded is the one directly
        /// holding the button, not its ancestors.
        /// </summary>
        private void SearchToolbarsWithNewArchiveCommand(IToolbarItemContainerDefinition canditaeListDefinition)
        {
            foreach (var candidate in canditaeListDefinition.Children)
            {
                if (candidate is IToolbarItemContainerDefinition definition)
                {
                    SearchToolbarsWithNewArchiveCommand(definition);
                } else if (candidate is IToolbarCommandButtonDefinition buttonDefinition)
                {
                    var candidateCommand = buttonDefinition.Command;
                    // A button with a null Command gives a null id and is skipped.
                    if (candidateCommand?.Id == COMMANDID_NEW_DOCUMENT)
                    {
                        _toolbarsWithNewArchiveDocumentCommand.Add(canditaeListDefinition);
                    }
                }
            }
        }
    }
}
