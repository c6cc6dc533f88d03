namespace FieldServiceApp.Models.LanneviaBusinessObjects.RelatedItems
{
    /// <summary>
    /// Journals of the incident (notes, comments, histories ...)
    /// </summary>
    public class RelatedJournals : RelatedItems
    {
        /// <summary>
        /// Must match the schema's DisplayName exactly; the comparison is case sensitive.
        /// </summary>
        protected override string RelationshipName => "Incident Owns Journals";

        protected override string BusObName => "Journal";
    }
}
