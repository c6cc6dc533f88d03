using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Api;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.LanneviaConnector
{
    /// <summary>
    /// The Lannevia business objects: summaries, schemas, templates, records, related records and attachments.
    /// Every call returns null when it failed; verbose shows the error.
    /// </summary>
    public class LanneviaBusinessObjectApi : LanneviaApi<BusinessObjectApi>
    {
        /// <summary>
        /// A single shared instance; the private constructor prevents others.
        /// </summary>
        public static LanneviaBusinessObjectApi Instance { get; } = new LanneviaBusinessObjectApi();

        private LanneviaBusinessObjectApi()
        {
        }

        #region Requests
        /// <summary>
        /// Creates the request for the template of a business object.
        /// </summary>
        public static TemplateRequest CreateTemplateRequest(string busObId, bool includeAll, bool includeRequired)
        {
            // includeAll and includeRequired choose which fields the template contains.
            return new TemplateRequest { BusObId = busObId, IncludeAll = includeAll, IncludeRequired = includeRequired };
        }

        /// <summary>
        /// Creates the request that saves a record with all its fields.
        /// </summary>
        public static SaveRequest CreateSaveRequest(ReadResponse readResponse, string cacheKey, SaveRequest.CacheScopeEnum? cacheScope, bool persist)
        {
            // The request takes the response's own Fields list, so later changes to that list also
            // change the request.
            return new SaveRequest
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                CacheKey = cacheKey,
                CacheScope = cacheScope,
                Fields = readResponse.Fields,
                Persist = persist
            };
        }
        #endregion

        #region Definitions
        /// <summary>
        /// Returns the summary of the business object with this name, or null.
        /// </summary>
        public Summary BusinessObjectGetBusinessObjectSummaryByNameV1(string busObName, bool verbose = true)
        {
            // Only the first summary of the returned list is used. Returns null when the list is
            // null or empty.
            return Call(api => api.BusinessObjectGetBusinessObjectSummaryByNameV1(busObName)?.FirstOrDefault(), verbose);
        }

        /// <summary>
        /// Returns the schema (fields, and relationships when asked) of a business object.
        /// </summary>
        public SchemaResponse BusinessObjectGetBusinessObjectSchemaV1(string busObId, bool includeRelationships = false, bool verbose = true)
        {
            return Call(api => api.BusinessObjectGetBusinessObjectSchemaV1(busObId, includeRelationships), verbose);
        }

        /// <summary>
        /// Returns the template of a business object, with the fields the request asks for; null on
        /// failure.
        /// </summary>
        public TemplateResponse BusinessObjectGetBusinessObjectTemplateV1(TemplateRequest templateRequest, bool verbose = true)
        {
            return Call(api => api.BusinessObjectGetBusinessObjectTemplateV1(templateRequest), verbose);
        }
        #endregion

        #region Records
        /// <summary>
        /// Returns one record with its fields, or null when the call failed.
        /// </summary>
        public ReadResponse BusinessObjectGetBusinessObjectByRecIdV1(string busObId, string busObRecId, bool verbose = true)
        {
            return Call(api => api.BusinessObjectGetBusinessObjectByRecIdV1(busObId, busObRecId), verbose);
        }

        /// <summary>
        /// Creates (empty BusObRecId) or updates a record.
        /// </summary>
        public SaveResponse BusinessObjectSaveBusinessObjectV1(SaveRequest saveRequest, bool verbose = true)
        {
            return Call(api => api.BusinessObjectSaveBusinessObjectV1(saveRequest), verbose);
        }

        /// <summary>
        /// Pages through the records of a business object type whose fields contain the given values.
        /// </summary>
        /// <param name="start">The first row, counted from 1.</param>
        public SearchResultsResponse BusinessObjectSearchOnTypeNameV1(string typeName, string searchText, List<SearchFilterField> filters, int start, int pageSize, bool verbose = true)
        {
            return Call(api => api.BusinessObjectSearchOnTypeNameV1(typeName, searchText, filters, start, pageSize), verbose);
        }

        /// <summary>
        /// Uploads an attachment (or the chunk at offset) of a record; returns the attachment id.
        /// </summary>
        public string BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(byte[] body, string fileName, string busObId, string busObRecId, long offset, long totalSize, bool verbose = true)
        {
            // Large files are sent in several calls, each with its offset and the total size of
            // the file.
            return Call(api => api.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(body, fileName, busObId, busObRecId, offset, totalSize), verbose);
        }
        #endregion

        #region Related records
        /// <summary>
        /// Creates (empty BusObRecId) or updates a record related to its parent.
        /// </summary>
        public RelatedSaveResponse BusinessObjectSaveRelatedBusinessObjectV1(RelatedSaveRequest relatedSaveRequest, bool verbose = true)
        {
            return Call(api => api.BusinessObjectSaveRelatedBusinessObjectV1(relatedSaveRequest), verbose);
        }

        /// <summary>
        /// Returns the records related to a parent record through a relationship, with all their fields.
        /// </summary>
        public RelatedBusinessObjectResponse BusinessObjectGetRelatedBusinessObjectV1(string parentBusObId, string parentBusObRecId, string relationshipId, bool verbose = true)
        {
            return Call(api => api.BusinessObjectGetRelatedBusinessObjectV1(parentBusObId, parentBusObRecId, relationshipId), verbose);
        }

        /// <summary>
        /// Links an existing record to a parent record through a relationship; null on failure.
        /// </summary>
        public RelatedBusinessObjectResponse BusinessObjectLinkRelatedBusinessObjectByRecIdV1(string parentBusObId, string parentBusObRecId, string relationshipId, string busObId, string busObRecId, bool verbose = true)
        {
            return Call(api => api.BusinessObjectLinkRelatedBusinessObjectByRecIdV1(parentBusObId, parentBusObRecId, relationshipId, busObId, busObRecId), verbose);
        }

        /// <summary>
        /// Removes the link between a record and its parent record. It does not delete the record
        /// itself; null on failure.
        /// </summary>
        public RelatedBusinessObjectResponse BusinessObjectUnLinkRelatedBusinessObjectByRecIdV1(string parentBusObId, string parentBusObRecId, string relationshipId, string busObId, string busObRecId, bool verbose = true)
        {
            return Call(api => api.BusinessObjectUnLinkRelatedBusinessObjectByRecIdV1(parentBusObId, parentBusObRecId, relationshipId, busObId, busObRecId), verbose);
        }
        #endregion
    }
}
