using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Names a command, optionally overriding its style, icon, label and description:
    /// <code>"smartdesign.base.save"</code> or
    /// <code>{ "command": "smartdesign.base.save", "style": "icon", "label": "$Save" }</code>
    /// Unset overrides stay null, so CommandDefinition.CreateOverriddenCommand keeps its own values.
    /// </summary>
    public class CommandProperty : HeaderActionProperty
    {
        public CommandStyle? Style { get; }
        public CrossCraftyIcon Icon { get; }
        public TranslationProperty Label { get; }
        public TranslationProperty Description { get; }

        /// <summary>
        /// Whether the command stands in for leaving the form (close, cancel).
        /// </summary>
        public bool IsCancel { get; }

        /// <summary>
        /// Whether the command is shown highlighted among the others.
        /// </summary>
        public bool Highlighted { get; }

        public CommandProperty(string id) : base(null, null, null)
        {
            Id = id;
        }

        public CommandProperty(string id, CommandStyle? style, CrossCraftyIcon icon,
            TranslationProperty label = null, TranslationProperty description = null, bool isCancel = false,
            string parentContributionPointId = null) : base(id, parentContributionPointId, null)
        {
            Style = style;
            Icon = icon;
            Label = label;
            Description = description;
            IsCancel = isCancel;
        }

        /// <summary>
        /// A command placed at another command's contribution point with its context (the photo commands the definition modifiers add
        /// beside the document commands); style, icon and texts come from the command's definition.
        /// </summary>
        public CommandProperty(string id, string parentContributionPointId, ContextMatchProperties context)
            : base(id, parentContributionPointId, context)
        {
        }

        public CommandProperty(JObject commandJson) : base(commandJson)
        {
            Id = commandJson.Value<string>("command");
            Style = CommandStyleConverter.FromString(commandJson.Value<string>("style"));
            var iconId = commandJson.Value<string>("icon");
            // The icon is looked up in the resources of the app named by the command id's prefix.
            if (!string.IsNullOrEmpty(iconId) && !string.IsNullOrEmpty(Id) && Id.Contains("."))
            {
                Icon = CrossCraftyCommandIcons.GetResourceIcon(Id.Substring(0, Id.LastIndexOf('.')), iconId);
            }
            var label = commandJson.Value<string>("label");
            Label = label != null ? new TranslationProperty(label) : null;
            var description = commandJson.Value<string>("description");
            Description = description != null ? new TranslationProperty(description) : null;
            Highlighted = commandJson.Value<bool?>("highlighted") ?? false;
        }
    }
}
