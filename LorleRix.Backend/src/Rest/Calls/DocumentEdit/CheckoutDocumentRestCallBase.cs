using VelreRa.Storage;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls.DocumentEdit
{
    /// <summary>
    /// Base class for <see cref="OpenCheckoutDocumentRestCall"/> and <see cref="GwCheckoutDocumentRestCall"/>. The Guid is the document guid. 
    /// The file will be loaded and set to the output file.
    /// </summary>
    [RestPath("type/document/{Guid}/file")]
    public abstract class CheckoutDocumentRestCallBase : XrmFileRestCall
    {
        /// <summary>
        /// This property is private but still fills the {Guid} path placeholder.
        /// </summary>
        private string Guid { get; }

        protected CheckoutDocumentRestCallBase(string guid, ICrossPlatformFile outputFile) : base(outputFile)
        {
            Guid = guid;
        }
    }
}
