/*
 * Text constants of the Signature group, keys for time, accuracy and position; because they are
 * const, their values are copied into any code compiled against them.
 */
namespace FieldServiceApp.Models
{
    /// <summary>
    /// Texts of the app.
    /// </summary>
    public static class Constants
    {
        #region Signature
        public const string SignatureTimestamp = "Time";
        public const string SignatureAccuracy = "Accuracy";
        public const string SignatureLongitude = "Longitude";
        public const string SignatureLatitude = "Latitude";
        public const string SignatureAltitude = "Altitude";
        #endregion
    }
}
