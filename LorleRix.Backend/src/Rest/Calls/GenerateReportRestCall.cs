/*
 * Requests a report file generated from a data object and a template and writes it to the given
 * output file. The subclass switches to a POST whose JSON body carries export options; both
 * classes use the same route.
 */
using VelreRa.Storage;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/report/template/{DataObjectGguid}/{TemplateGguid}")]
    public class GenerateReportRestCall : XrmFileRestCall
    {
        public string DataObjectGguid { get; }
        public string TemplateGguid { get; }
        
        public GenerateReportRestCall(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile) : base(outputFile)
        {
            DataObjectGguid = dataObjectGuid;
            TemplateGguid = templateGuid;
        }
    }
    
    [HttpMethodPost(nameof(PostBody))]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    public class GenerateReportWithExportOptionsRestCall : GenerateReportRestCall
    {
        /// <summary>
        /// Starts empty and is filled once by the constructor, so it holds a single "exportOptions"
        /// entry.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject PostBody { get; } = new Newtonsoft.Json.Linq.JObject();
        
        public GenerateReportWithExportOptionsRestCall(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile, 
            bool requestDocumentGuids = false, bool requestMetadata = true, bool requestContent = true,
            System.Collections.Generic.IReadOnlyCollection<DomainEntity.FieldName> requestedFields = null) 
            : base(dataObjectGuid, templateGuid, outputFile)
        {
            // The options are serialized without formatting and stored as a string value, so the
            // body's exportOptions member is itself JSON text. With the defaults the body reads
            // {"exportOptions":"{\"requestDocumentGuids\":false,\"requestMetadata\":true,\"requestContent\":true}"}.
            Newtonsoft.Json.Linq.JObject exportOptions = new Newtonsoft.Json.Linq.JObject
            {
                ["requestDocumentGuids"] = requestDocumentGuids,
                ["requestMetadata"] = requestMetadata,
                ["requestContent"] = requestContent
            };
            
            // requestedFieldIndexes is written only for a non-null, non-empty collection. A null
            // list and an empty list both leave it out.
            if (requestedFields != null && System.Linq.Enumerable.Any(requestedFields))
            {
                exportOptions["requestedFieldIndexes"] = Newtonsoft.Json.Linq.JArray.FromObject(requestedFields);
            }        

            PostBody["exportOptions"] = exportOptions.ToString(Newtonsoft.Json.Formatting.None);
        }    
    }
}
