
/*
 * Holds one size setting for the Gw backend. The nullable int stays null until a value is
 * assigned.
 */
using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "DOCUMENT")]
    public class DocumentSettingsObject
    {
        [ServerProperty("Document/AdminOptions", "MaxDocumentSize", Backend = XrmBackend.Gw)]
        public int? MaxDocumentUploadSize { get; set; }
    }
}
