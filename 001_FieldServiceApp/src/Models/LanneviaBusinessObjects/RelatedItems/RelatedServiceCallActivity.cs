namespace FieldServiceApp.Models.LanneviaBusinessObjects.RelatedItems
{
    /// <summary>
    /// Service call activities of the incident
    /// </summary>
    public class RelatedServiceCallActivity : RelatedItems
    {
        protected override string RelationshipName => "Incident Owns Service Call Activities";

        /// <summary>
        /// Must match a stored summary name, or GetRelatedItems returns false.
        /// </summary>
        protected override string BusObName => "ServiceCallActivity";
    }
}
