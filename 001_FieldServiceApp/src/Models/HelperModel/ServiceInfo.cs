namespace FieldServiceApp.Models.HelperModel
{
    /// <summary>
    /// Service information of the user; the property names are the UserInfo field names.
    /// </summary>
    public class ServiceInfo
    {
        /// <summary>
        /// Renaming this property breaks its match with the UserInfo field name.
        /// </summary>
        public string EmployeeID { get; set; }
    }
}
