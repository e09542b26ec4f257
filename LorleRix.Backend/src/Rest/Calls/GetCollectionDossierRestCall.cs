using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Full collection dossier of an address; the object type is always "ADDRESS". The query flag
    /// name is sent spelled exactly as it appears here.
    /// </summary>
    [RestPath("type/{ObjectType}/{Gguid}/collectiondossier/full")]
    [QueryFlag("inlcudeCorporateGroup", nameof(IncludeCorporateGroup))]
    public class GetCollectionDossierRestCall: GetDossierRestCall
    {
        /// <summary>
        /// When this query parameter is not set (with no value), the backend returns a 417 code for some reason. That's why we always need to set it with either <c>true</c> or <c>false</c>.
        /// </summary>
        public bool IncludeCorporateGroup { get; set; }

        /// <summary>
        /// The flag is always set from the argument, so the parameter is always sent as true or
        /// false.
        /// </summary>
        public GetCollectionDossierRestCall(string gguid, bool includeCorporateGroup) : base("ADDRESS", gguid)
        {
            IncludeCorporateGroup = includeCorporateGroup;
        }
    }
}
