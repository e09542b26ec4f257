/*
 * Holds two ServerProperty-tagged settings with no backend restriction: a string, and a
 * comma-separated value set created once and exposed get-only.
 */
using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings()]
    public class TextProcessingSettingsObject
    {
        [ServerProperty("MobileApps/CustomHtmlEditor", "EditorDocumentGuid")]
        public string EditorDocumentGuid { get; set; }

        [ServerProperty("genesisWorld/Customising", "FurtherNotesFields")]
        public SettingSeparatedValueSet FurtherNotesFields { get; } = new SettingSeparatedValueSet(',',new[] { ' ' }, null);
    }
}
