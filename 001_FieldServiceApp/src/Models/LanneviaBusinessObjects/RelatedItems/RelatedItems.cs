using System.Linq;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Models.LanneviaBusinessObjects.RelatedItems
{
    /// <summary>
    /// Business objects related to a downloaded record, kept in the RelatedBusinessResponse table
    /// </summary>
    public abstract class RelatedItems
    {
        /// <summary>
        /// Display name of the relationship in the schema of the parent
        /// </summary>
        protected abstract string RelationshipName { get; }

        /// <summary>
        /// Summary name of the related business object; a group stands for all its members
        /// </summary>
        protected abstract string BusObName { get; }

        /// <summary>
        /// Downloads the related items of the parent and replaces the stored ones
        /// </summary>
        /// <returns>[bool] False when the relationship is unknown or the download failed</returns>
        public bool GetRelatedItems(ReadResponse parentReadResponse)
        {
            // Null when the parent's schema is not stored; SingleOrDefault throws if two
            // relationships share the display name.
            var relationshipId = new SqlSchemaResponse().GetSchemaResponseByBusObId(parentReadResponse.BusObId)?.Relationships
                .SingleOrDefault(x => x.DisplayName == RelationshipName)?.RelationshipId;
            var summary = new SqlSummaries().GetLanneviaSummaryByName(BusObName);
            if (string.IsNullOrEmpty(relationshipId) || summary == null)
                return false;

            var related = LanneviaBusinessObjectApi.Instance.BusinessObjectGetRelatedBusinessObjectV1(parentReadResponse.BusObId, parentReadResponse.BusObRecId, relationshipId, false);
            // On failure, the stored items stay untouched, since deletion comes only after this
            // check.
            if (related?.RelatedBusinessObjects == null)
                return false;

            var sqlRelatedBusinessObject = new SqlRelatedBusinessObject();
            // For a group, the old items of every member type are cleared, not those of the
            // group's own BusObId.
            var busObIds = summary.Group == true ? summary.GroupSummaries.Select(x => x.BusObId) : new[] { summary.BusObId };
            foreach (var busObId in busObIds)
                sqlRelatedBusinessObject.DeleteRelatedBusinessObjectByBusObIdAndParentBusObRecId(busObId, parentReadResponse.BusObRecId);

            // An empty related list still clears the old items, leaving none.
            foreach (var readResponse in related.RelatedBusinessObjects)
                sqlRelatedBusinessObject.StoreOrUpdateRelatedBusinessObject(parentReadResponse, readResponse);

            return true;
        }
    }
}
