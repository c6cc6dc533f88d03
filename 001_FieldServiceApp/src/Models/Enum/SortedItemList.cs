namespace FieldServiceApp.Models.Enum
{
    /// <summary>
    /// The column the main screen list is sorted by (the CommandParameter of the column headers).
    /// </summary>
    public enum SortedItemList
    {
        Label1,
        Label2,
        Label3,
        /// <summary>
        /// Label4 is also the fallback sort key of MainScreenList.SortItems.
        /// </summary>
        Label4,
        Label5,
        Status
    }
}
