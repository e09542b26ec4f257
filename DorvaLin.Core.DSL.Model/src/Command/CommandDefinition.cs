using System;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.Model.Command
{
    /// <summary>
    /// Describes an command delegate, which can be triggered by a visible client element, but is not bound to a UI element.
    /// For a command to be visible to the user, there must be a UI element that triggers this command. Property context
    /// input is specified explicitly for the command.
    /// </summary>
    public class CommandDefinition : BaseCommandDefinition
    {
        /// <summary>
        /// The ID of the app module this command belongs to.
        /// </summary>
        public string InAppId { get; }
        /// <summary>
        /// Optional. The command's style.
        /// </summary>
        public CommandStyle Style { get; set; }
        /// <summary>
        /// Optional. The command's label. This icon will appear e.g. in the toolbar (Mobile) or detail header (Portal).
        /// </summary>
        public TranslationProperty Label { get; set; } = new TranslationProperty(string.Empty);
        /// <summary>
        /// Optional. The label used in corresponding ui container groups. This icon will appear e.g. in tabs or context menus.
        /// If inGroupLabel is not set, it will fallback to command's label.
        /// </summary>
        public TranslationProperty InGroupLabel { get; set; } = new TranslationProperty(string.Empty);
        /// <summary>
        /// Optional. A help text, which explains what the command does.
        /// </summary>
        public TranslationProperty Description { get; set; } = new TranslationProperty(string.Empty);
        /// <summary>
        /// Optional. The command's icon, if applicatable. This icon will appear e.g. behind a Telephone-number (Mobile) or inside a button (Portal)
        /// </summary>
        public CrossCraftyIcon Icon { get; set; }
        /// <summary>
        /// Optional. An id of a delegate previously registered with RuntimeConfiguration's DelegateService 
        /// </summary>
        public string Delegate  { get; set; }

        /// <summary>
        /// Optional - as of now used exclusively for HTML5 targets. Set to true if a DelegateProbe shall be passed allowing commands to determine if their default 
        /// implementation has been overridden and one of their extension-points is to be called. 
        /// </summary>
        public bool? HasCustomOverride { get; set; }

        /// <summary>
        /// Optional. Parameters expected by the command. If not set all available UI component parameters are passsed.
        /// </summary>
        public CommandParametersDefinition Parameters { get; set; }

        /// <summary>
        ///  Optional. Disabled via default.  Makes a <see cref="CommandDefinition"/> behave more like a command group. 
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// Optional. A list of cotribution-point-ids this command should be put into. For it to have an impact the command must witch to command groups.
        /// Cross-App-Commands registered into cp-s not available will be lost. These ids will need to have been registered
        /// previously. You can use named-ids(e.g. toolbar) in which case the id will be prefixed with the current App-Id.
        /// Pass fully qualified invalid cp-ids to debut impacts. ${someId} is supported also. You can use empty entries in this list if you do not want to define a fallback in AP.
        /// If all entries yield absent cps, the command overriding the delegate attribute defined here, will fallback to the DelegateService.
        /// 
        /// Multiple ids must be separated by a comma(",")
        /// </summary>
        public string ContributionPointId { get; set; }

        /// <summary>
        /// Label, InGroupLabel and Description start as empty TranslationProperty instances, so
        /// they are non-null unless set to null. Style, Icon and the other optional members keep
        /// their defaults.
        /// </summary>
        public CommandDefinition(string inAppId, string id) : base(id)
        {
            InAppId = inAppId;
        }

        /// <summary>
        /// Returns a new command and leaves this one unchanged. Style, Icon, Label and Description
        /// come from the command property when it sets them and otherwise from this command.
        /// InGroupLabel, Delegate, HasCustomOverride, Parameters, IsGroup and ContributionPointId
        /// are always copied from this command. Copied references such as Parameters are shared, so
        /// mutating them affects both commands. The command property must not be null.
        /// </summary>
        public CommandDefinition CreateOverriddenCommand(CommandProperty commandProperty)
        {
            return new CommandDefinition(InAppId, Id)
            {
                Style = commandProperty.Style ?? Style,
                Icon = commandProperty.Icon ?? Icon,
                InGroupLabel = InGroupLabel,
                Label = commandProperty.Label ?? Label,
                Description = commandProperty.Description ?? Description,
                Delegate = Delegate,
                HasCustomOverride = HasCustomOverride,
                Parameters = Parameters,
                IsGroup = IsGroup,
                ContributionPointId = ContributionPointId
            };
        }
    }
}
