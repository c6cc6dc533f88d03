namespace FieldServiceApp.Models.Enum
{
    /// <summary>
    /// The kinds of Lannevia login id.
    /// </summary>
    public enum AuthModes
    {
        /// <summary>
        /// The order sets the values: Internal is 0, Windows is 1.
        /// </summary>
        Internal,
        Windows
    }
}
