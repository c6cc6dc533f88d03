namespace FieldServiceApp.Models.Enum
{
    /// <summary>
    /// Whether a queued upload creates a record or updates one; stored by name, anything but Update is new.
    /// </summary>
    public enum UploadType
    {
        New,
        /// <summary>
        /// This is an alias of New, so both names parse to the same value 0.
        /// </summary>
        NewRecord = New,
        Update
    }
}
