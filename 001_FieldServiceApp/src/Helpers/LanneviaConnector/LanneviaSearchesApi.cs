using System.Collections.Generic;
using FieldServiceApp.Helpers.Swagger.Api;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.LanneviaConnector
{
    /// <summary>
    /// The Lannevia searches. Every call returns null when it failed; verbose shows the error.
    /// </summary>
    public class LanneviaSearchesApi : LanneviaApi<SearchesApi>
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so every caller uses this one.
        /// </summary>
        public static LanneviaSearchesApi Instance { get; } = new LanneviaSearchesApi();

        private LanneviaSearchesApi()
        {
        }

        /// <summary>
        /// Creates a search of all records of a business object that pass the filters.
        /// </summary>
        public static SearchResultsRequest CreateNewDataRequest(string busObId, List<FilterInfo> filters, bool includeAllFields, bool includeSchema)
        {
            // Only builds the request; nothing is sent until it is passed to
            // SearchesGetSearchResultsAdHocV1. The filters list is referenced, not copied, so
            // later changes to it show in the request.
            return new SearchResultsRequest
            {
                BusObId = busObId,
                Filters = filters,
                IncludeAllFields = includeAllFields,
                IncludeSchema = includeSchema
            };
        }

        /// <summary>
        /// Runs a search built by CreateNewDataRequest or by hand, or returns null when the call
        /// failed.
        /// </summary>
        public SearchResultsResponse SearchesGetSearchResultsAdHocV1(SearchResultsRequest searchResultsRequest, bool verbose = true)
        {
            return Call(api => api.SearchesGetSearchResultsAdHocV1(searchResultsRequest), verbose);
        }

        /// <summary>
        /// Returns the stored searches of a business object.
        /// </summary>
        public SearchItemResponse SearchesGetSearchItemsByAssociationV1(string association, bool verbose = true)
        {
            return Call(api => api.SearchesGetSearchItemsByAssociationV1(association), verbose);
        }
    }
}
