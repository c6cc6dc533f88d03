/*
 * Exposes two search calls on top of ApiBase. One posts an ad hoc SearchResultsRequest as JSON;
 * the other GETs search items by association, with the association escaped into the path.
 */
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.Swagger.Api
{
    /// <summary>
    /// The search operations of the Lannevia API.
    /// </summary>
    public class SearchesApi : ApiBase
    {
        public SearchResultsResponse SearchesGetSearchResultsAdHocV1(SearchResultsRequest request) =>
            Post<SearchResultsResponse>(nameof(SearchesGetSearchResultsAdHocV1), "/api/V1/getsearchresults", request);

        public SearchItemResponse SearchesGetSearchItemsByAssociationV1(string association) =>
            Get<SearchItemResponse>(nameof(SearchesGetSearchItemsByAssociationV1), $"/api/V1/getsearchitems/association/{Escape(association)}");
    }
}
