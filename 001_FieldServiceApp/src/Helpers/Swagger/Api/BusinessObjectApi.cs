/*
 * Wraps each business object endpoint as one synchronous method. Each method builds the URL and
 * hands it to ApiBase's Get, Post or Delete helpers, which send it through ApiClient.CallApi
 * against Configuration.BasePath. Every path segment and query value goes through Escape, so a
 * null argument becomes an empty segment and "a b" becomes "a%20b". JSON bodies are serialised
 * with null members left out, while the attachment upload passes ready-made binary content.
 * Failures surface as ApiException from CallApi, whose message names the method that passed its
 * own name.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.Swagger.Api
{
    /// <summary>
    /// The business object operations of the Lannevia API.
    /// </summary>
    public class BusinessObjectApi : ApiBase
    {
        /// <summary>
        /// The result is a list because the endpoint answers with an array of summaries for the
        /// given name.
        /// </summary>
        public List<Summary> BusinessObjectGetBusinessObjectSummaryByNameV1(string busobname) =>
            Get<List<Summary>>(nameof(BusinessObjectGetBusinessObjectSummaryByNameV1), $"/api/V1/getbusinessobjectsummary/busobname/{Escape(busobname)}");

        /// <summary>
        /// The flag is written into the query as lowercase true or false, not as bool.ToString's
        /// True or False.
        /// </summary>
        public SchemaResponse BusinessObjectGetBusinessObjectSchemaV1(string busobId, bool includerelationships) =>
            Get<SchemaResponse>(nameof(BusinessObjectGetBusinessObjectSchemaV1),
                $"/api/V1/getbusinessobjectschema/busobid/{Escape(busobId)}?includerelationships={(includerelationships ? "true" : "false")}");

        public TemplateResponse BusinessObjectGetBusinessObjectTemplateV1(TemplateRequest request) =>
            Post<TemplateResponse>(nameof(BusinessObjectGetBusinessObjectTemplateV1), "/api/V1/getbusinessobjecttemplate", request);

        public ReadResponse BusinessObjectGetBusinessObjectByRecIdV1(string busobid, string busobrecid) =>
            Get<ReadResponse>(nameof(BusinessObjectGetBusinessObjectByRecIdV1), $"/api/V1/getbusinessobject/busobid/{Escape(busobid)}/busobrecid/{Escape(busobrecid)}");

        public SaveResponse BusinessObjectSaveBusinessObjectV1(SaveRequest request) =>
            Post<SaveResponse>(nameof(BusinessObjectSaveBusinessObjectV1), "/api/V1/savebusinessobject", request);

        public RelatedSaveResponse BusinessObjectSaveRelatedBusinessObjectV1(RelatedSaveRequest request) =>
            Post<RelatedSaveResponse>(nameof(BusinessObjectSaveRelatedBusinessObjectV1), "/api/V1/saverelatedbusinessobject", request);

        /// <summary>
        /// allfields=true is always sent, so every field of the related records is requested.
        /// </summary>
        public RelatedBusinessObjectResponse BusinessObjectGetRelatedBusinessObjectV1(string parentbusobid, string parentbusobrecid, string relationshipid) =>
            Get<RelatedBusinessObjectResponse>(nameof(BusinessObjectGetRelatedBusinessObjectV1),
                $"/api/V1/getrelatedbusinessobject/parentbusobid/{Escape(parentbusobid)}/parentbusobrecid/{Escape(parentbusobrecid)}/relationshipid/{Escape(relationshipid)}?allfields=true");

        /// <summary>
        /// Linking is a GET and unlinking is a DELETE on the same path shape built by RelatedPath.
        /// Both are read as a RelatedBusinessObjectResponse.
        /// </summary>
        public RelatedBusinessObjectResponse BusinessObjectLinkRelatedBusinessObjectByRecIdV1(string parentbusobid, string parentbusobrecid, string relationshipid, string busobid, string busobrecid) =>
            Get<RelatedBusinessObjectResponse>(nameof(BusinessObjectLinkRelatedBusinessObjectByRecIdV1),
                $"/api/V1/linkrelatedbusinessobject{RelatedPath(parentbusobid, parentbusobrecid, relationshipid, busobid, busobrecid)}");

        public RelatedBusinessObjectResponse BusinessObjectUnLinkRelatedBusinessObjectByRecIdV1(string parentbusobid, string parentbusobrecid, string relationshipid, string busobid, string busobrecid) =>
            Delete<RelatedBusinessObjectResponse>(nameof(BusinessObjectUnLinkRelatedBusinessObjectByRecIdV1),
                $"/api/V1/unlinkrelatedbusinessobject{RelatedPath(parentbusobid, parentbusobrecid, relationshipid, busobid, busobrecid)}");

        /// <summary>
        /// Uploads (a chunk of) an attachment of a record; returns the attachment id.
        /// </summary>
        public string BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(byte[] body, string filename, string busobid, string busobrecid, long offset, long totalsize)
        {
            // A null body becomes an empty array, so a request is still sent with no data.
            var content = new ByteArrayContent(body ?? new byte[0]);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // Passing HttpContent makes Post send the bytes as they are instead of JSON. The
            // offset and totalsize values are longs and go into the path unescaped, giving for
            // example offset/1048576/totalsize/3145728.
            return Post<string>(nameof(BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1),
                $"/api/V1/uploadbusinessobjectattachment/filename/{Escape(filename)}/busobid/{Escape(busobid)}/busobrecid/{Escape(busobrecid)}/offset/{offset}/totalsize/{totalsize}", content);
        }

        /// <summary>
        /// Pages through the records of a business object type whose fields contain the given values.
        /// </summary>
        public SearchResultsResponse BusinessObjectSearchOnTypeNameV1(string typename, string searchText, List<SearchFilterField> filters, int start, int pageSize) =>
            Post<SearchResultsResponse>(nameof(BusinessObjectSearchOnTypeNameV1), $"/api/V1/searchontypename/typename/{Escape(typename)}",
                new { searchText, filters, start, pageSize });

        /// <summary>
        /// Escapes and joins the five segments in the fixed order parentbusobid, parentbusobrecid,
        /// relationshipid, busobid, busobrecid. Swapping arguments still yields a valid URL, but
        /// for other records.
        /// </summary>
        private static string RelatedPath(string parentbusobid, string parentbusobrecid, string relationshipid, string busobid, string busobrecid) =>
            $"/parentbusobid/{Escape(parentbusobid)}/parentbusobrecid/{Escape(parentbusobrecid)}/relationshipid/{Escape(relationshipid)}/busobid/{Escape(busobid)}/busobrecid/{Escape(busobrecid)}";
    }
}
