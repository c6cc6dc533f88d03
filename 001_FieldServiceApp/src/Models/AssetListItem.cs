namespace FieldServiceApp.Models
{
    /// <summary>
    /// A configuration item linked to an incident, as listed in the asset list.
    /// </summary>
    public class AssetListItem
    {
        /// <summary>
        /// These ids belong to the configuration item record, not to the incident it is linked to.
        /// </summary>
        public string BusObRecId { get; set; }
        public string BusObId { get; set; }
        public string FriendlyName { get; set; }
        public string ConfigurationItemTypeName { get; set; }
        public string Barcode { get; set; }
        public string AssetTag { get; set; }
    }
}
