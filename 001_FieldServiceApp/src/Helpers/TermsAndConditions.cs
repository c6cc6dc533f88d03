/*
 * Supplies the fixed privacy policy text shown from the login screen; the class holds no state,
 * and Current returns the same text on every read.
 */
namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// The privacy policy shown from the login screen.
    /// </summary>
    public class TermsAndConditions
    {
        /// <summary>
        /// Each paragraph ends with a double \n, which gives four paragraphs split by blank lines;
        /// the last one has no trailing break.
        /// </summary>
        public string Current =>
            "Contoso Field Service stores your user name, your company code and, when you ask for it, your password on this device.\n\n" +
            "The service calls, assets, journals and time sheets assigned to you and your teams are kept in an off-line database on this device " +
            "and are exchanged only with the Lannevia server of your company.\n\n" +
            "Your position is recorded when you change the status of a service call, sign or take a picture, and is sent with the record.\n\n" +
            "No data is shared with anyone else. Resetting the database in the settings removes all stored data from this device.";
    }
}
