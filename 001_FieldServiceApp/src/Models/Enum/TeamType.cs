namespace FieldServiceApp.Models.Enum
{
    /// <summary>
    /// The Lannevia team types, as stored in Team.Type.
    /// </summary>
    public enum TeamType
    {
        /// <summary>
        /// The default value is User, the first member (0).
        /// </summary>
        User,
        Workgroup
    }
}
