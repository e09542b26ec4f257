/*
 * Requests the full collection dossier of an object with the type fixed to ADDRESS, and sends the
 * corporate group flag as a query flag.
 */
using VelreRa.Attributes;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectType}/{Gguid}/collectiondossier/full")]
    [QueryFlag("inlcudeCorporateGroup", nameof(IncludeCorporateGroup))]
    public class GetCollectionDossierRestCall : GetDossierRestCall
    {
        public bool IncludeCorporateGroup { get; set; }

        /// <summary>
        /// The base is always given "ADDRESS", so this call cannot be used for other object types.
        /// </summary>
        public GetCollectionDossierRestCall(string gguid, bool includeCorporateGroup) : base("ADDRESS", gguid)
        {
            IncludeCorporateGroup = includeCorporateGroup;
        }
    }
}
