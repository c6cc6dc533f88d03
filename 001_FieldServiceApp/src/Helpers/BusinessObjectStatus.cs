/*
 * Maps the Status text and object type name of a record to an embedded SVG icon. Any object type
 * other than Incident gets the configuration item icon whatever its status. For incidents each
 * listed status has its own icon, Resolved and Closed share one, and any other status gets the
 * service call icon. Both comparisons are exact and case sensitive, so "closed" or "incident" do
 * not match.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// The status icon of a Lannevia object in the main list.
    /// </summary>
    public static class BusinessObjectStatus
    {
        /// <param name="status">The Status field of the record.</param>
        /// <param name="objectTypeName">The Lannevia object name, e.g. Incident or Asset.</param>
        public static ImageSource StatusIcon(string status, string objectTypeName)
        {
            // The type is checked before the status, so an Asset with the status "Resolved" still
            // gets configuration_item.svg.
            if (objectTypeName != "Incident")
                return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Menu.configuration_item.svg");

            // A switch on a null string goes to the default branch, so a record with no Status
            // shows servicecall.svg.
            switch (status)
            {
                case "Accept on Site":
                    return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site_selected.svg");
                case "Accept Remote":
                    return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote_selected.svg");
                case "Drive to Site":
                    return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_selected.svg");
                case "Arrive on Site":
                    return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_selected.svg");
                case "In Progress":
                    return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress_selected.svg");
                case "Pending":
                    return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call_selected.svg");
                case "Resolved":
                case "Closed":
                    return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call_selected.svg");
                default:
                    return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Menu.servicecall.svg");
            }
        }
    }
}
