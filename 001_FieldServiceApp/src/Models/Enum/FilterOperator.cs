namespace FieldServiceApp.Models.Enum
{
    /// <summary>
    /// The operators of a Lannevia search filter; the names are the operator texts.
    /// </summary>
    public enum FilterOperator
    {
        /// <summary>
        /// Incident writes eq and gt as literal strings, not through this enum.
        /// </summary>
        eq,
        gt,
        lt,
        contains,
        startswith
    }
}
