/*
 * Holds the app id, label and icon of a context menu entry. The icon is resolved once, at
 * construction, from the app id and icon id.
 */
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.Model.Command
{
    public class ContextMenuFallbackCommandDefinition
    {
        public string InAppId { get; }
        public string Label { get; }
        public CrossCraftyIcon Icon { get; }

        public ContextMenuFallbackCommandDefinition(string inAppId, string label, string iconId)
        {
            InAppId = inAppId;
            Label = label;
            Icon = CrossCraftyCommandIcons.GetResourceIcon(inAppId, iconId);
        }
    }
}
