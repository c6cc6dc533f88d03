namespace FieldServiceApp.Models.LanneviaBusinessObjects.RelatedItems
{
    /// <summary>
    /// Configuration items (assets) linked to the incident
    /// </summary>
    public class RelatedConfigurationItems : RelatedItems
    {
        /// <summary>
        /// Must equal the relationship DisplayName in the stored schema, or nothing is fetched.
        /// </summary>
        protected override string RelationshipName => "Incident Links Configuration Items";

        protected override string BusObName => "ConfigurationItem";
    }
}
