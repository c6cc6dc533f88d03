/*
 * Shows a signature pad for a record read from the server, checks that a signature, name and
 * designation were entered, and then stamps the record with the signing time, signer details and
 * GPS position. The constructor starts a location permission check without waiting for it, so the
 * device position can be warmed up before the user saves. SaveSignature requires location
 * permission and a non-null position before it turns the pad image into PNG bytes. It writes the
 * signer fields into the shared ReadResponse, uploads the image and the record on a background
 * task, stores the record locally and logs out. The outcome is shown through the shared
 * RootPageViewModel overlay flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Models.ViewModels;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Constants = FieldServiceApp.Models.Constants;
using Permissions = Xamarin.Essentials.Permissions;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePopup
    {
        /// <summary>
        /// The record being signed; SaveSignature writes the signer fields into it in place, and
        /// the same instance is then uploaded and stored locally.
        /// </summary>
        private readonly ReadResponse _readResponse;
        /// <summary>
        /// Replaced with a new source on every save attempt.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// PNG bytes of the trimmed signature from the last save attempt, passed to
        /// CreateAttachment on the background task.
        /// </summary>
        private byte[] _signatureBytes;

        public SignaturePopup(ReadResponse readResponse)
        {
            InitializeComponent();
            _readResponse = readResponse;
            // Async void call that is not awaited, so the constructor returns before the
            // permission prompt or location lookup finishes.
            SetPermissions();
            SizeChanged += OnSizeChanged;
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Turned back on by a successful save or by Cancel_OnClicked; those two set it on
                // every platform, not just iOS.
                Menu.Instance.IsGestureEnabled = false;
            }
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            // The pad takes half the layout height less 100, so an 800-unit-high layout gives a
            // 300-unit pad.
            PadView.HeightRequest = MainLayout.Height / 2 - 100;
            PadView.WidthRequest = MainLayout.Width;
        }

        private async void SetPermissions()
        {
            // Lets the awaited task surface its exceptions here, since the async void caller
            // cannot observe them.
            await GetLocationAsync().ConfigureAwait(false);
        }

        public async Task GetLocationAsync()
        {
            // Asks only for while-in-use location, the same permission SaveSignature checks again
            // before saving.
            var status = await CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse()).ConfigureAwait(false);

            if (status == PermissionStatus.Granted)
                await GeoLocations.GetGeoLocation(true);
            else
            {
                // A denied or limited permission only shows this notice; the popup stays usable
                // until Save, which checks again.
                Display.DisplayMessage(string.Empty, "Turn on location service\nfor security verification of\nsignature captures as well\nas route to site capabilities", "OK");
            }
        }

        public async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Permissions.BasePermission
        {
            // Checks first so a user who has already granted access is not prompted again;
            // RequestAsync runs only when the status is anything other than Granted.
            var status = await permission.CheckStatusAsync().ConfigureAwait(false);
            if (status != PermissionStatus.Granted)
                status = await permission.RequestAsync().ConfigureAwait(false);
            return status;
        }

        /**
        *********************************************************************************************************
        * VALIDATION SECTION
        *********************************************************************************************************
        */

        #region 1 - PERMISSIONS & VALIDATION

        /// <summary>
        /// This method does normal validation on the XAML screen to ensure entries are made
        /// </summary>
        private bool CheckDetails()
        {
            // Checks run in this order and stop at the first failure, so the user sees one message
            // at a time: signature, then name, then designation.
            if (PadView.IsBlank)
            {
                Display.DisplayMessage("Missing Signature...", "Please place your signature on the form.", "OK");
                return false;
            }

            // IsNullOrEmpty accepts a name made only of spaces.
            if (string.IsNullOrEmpty(Name.Text))
            {
                Display.DisplayMessage("Missing Name.", "Please fill in your full name.", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(Designation.Text))
            {
                Display.DisplayMessage("Missing Designation.", "Please fill in your designation.", "OK");
                return false;
            }

            return true;
        }

        #endregion


        /**
        *********************************************************************************************************
        * SAVE SIGNATURE SECTION
        *********************************************************************************************************
        */

        #region 2 - SAVE SIGNATURE

        private async void SaveSignature(object sender, EventArgs e)
        {
            // Validation runs before any permission prompt, so an incomplete form never triggers a
            // location request.
            if (!CheckDetails())
                return;

            // Checked again at save time because the user may have denied or revoked access since
            // the constructor's check.
            var status = await CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
            // Check if you have permission
            if (status == PermissionStatus.Granted)
            {
                // Get GPS coordinates for location of capture
                var location = await GeoLocations.GetGeoLocation(true);
                // A granted permission can still give no position, for example with location
                // services off, so the save stops here without touching the record.
                if (location == null)
                {
                    Display.DisplayMessage(string.Empty, "Turn on location service\nfor security verification of\nsignature captures as well\nas route to site capabilities", "OK");
                    return;
                }

                // Short pause before reading the pad image.
                await Task.Delay(500);

                // Get stream of signature
                var signatureStream = await PadView.GetImageStreamAsync(SignatureImageFormat.Png, Color.Black
                                , Color.White, keepAspect: true, trim: true);

                // Convert stream to byte array for the attachment upload
                switch (Device.RuntimePlatform)
                {
                    // The image is read a second time on iOS and handled as either a MemoryStream
                    // or any other stream, which is copied into a new MemoryStream.
                    case Device.iOS:
                        {
                            // Due to the lib limitation, on iOS sometimes returns MemoryStream and sometimes returns UnmanagedMemoryStream.
                            signatureStream = await PadView.GetImageStreamAsync(SignatureImageFormat.Png, Color.Black, Color.White, keepAspect: true, trim: true);

                            var ms = signatureStream as MemoryStream;
                            if (ms is not null)
                            {
                                _signatureBytes = ms.ToArray();
                            }
                            else
                            {
                                using (var memStream = new MemoryStream())
                                {
                                    // If the stream is null, nothing is copied and the signature
                                    // bytes end up as an empty array.
                                    signatureStream?.CopyTo(memStream);
                                    _signatureBytes = memStream.ToArray();
                                }
                            }

                            break;
                        }
                    default:
                        // Other platforms assume the pad returns a MemoryStream; any other stream
                        // type makes this cast throw.
                        _signatureBytes = ((MemoryStream)signatureStream!).ToArray();
                        break;
                }

                // Create current date and set parameters
                var now = DateTime.Now;
                // Date parts are appended without zero padding, so month 1 day 12 and month 11 day
                // 2 both give "112" in the name.
                var filename = "SIGN_" + _readResponse.BusObPublicId + "_" + now.Year + now.Month + now.Day + now.Hour + now.Minute + now.Second + "_0_.png";
                // Numbers and dates are formatted with the active service culture, so the decimal
                // and date separators follow that culture, not the device's.
                _readResponse.SetFieldInformation(now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeSigned", true);
                _readResponse.SetFieldInformation(Name.Text, "SignName", true);
                _readResponse.SetFieldInformation(Designation.Text, "SignDesignation", true);
                _readResponse.SetFieldInformation(location!.Longitude.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "ActivityLongitude", true);
                _readResponse.SetFieldInformation(location.Latitude.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "ActivityLatitude", true);

                // Built after the SetFieldInformation calls so that Fields already carries the
                // signer name, designation, time and position.
                var saveRequest = new SaveRequest
                {
                    BusObId = _readResponse.BusObId,
                    BusObPublicId = _readResponse.BusObPublicId,
                    BusObRecId = _readResponse.BusObRecId,
                    CacheKey = string.Empty,
                    Fields = _readResponse.Fields,
                    Persist = true
                };

                // Shows the blocking overlay with a spinner and hides the information screen while
                // the upload runs.
                ScreenMessage(true, "Uploading signature...");
                _tokenSource = new CancellationTokenSource();

                // Only the attachment upload decides success; the results of the record upload,
                // local store and logout are not read.
                var outcome = false;
                var task = Task.Run(() =>
                {
                    // The image is uploaded first as one piece, then the updated record, then the
                    // local copy is saved and the user is logged out, all in this order on one
                    // background thread.
                    outcome = new LanneviaUpload().ManualAttachmentUpload(CreateAttachment(_signatureBytes, filename));
                    new LanneviaUpload().ManualBusinessObjectUpload(UploadType.Update, saveRequest);
                    new SqlBusinessObject().StoreOrUpdateLanneviaObject(_readResponse);
                    LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
                }, _tokenSource.Token);

                // WhenAny over a single task finishes only when that task does, so this branch
                // waits for the full upload sequence.
                if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                {
                    // The continuation may run off the UI thread because of ConfigureAwait(false),
                    // so UI changes are sent to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A thrown exception marks the task faulted without reaching this code, so
                        // a failure in any of the four calls is handled by the error branch below.
                        if (outcome && !task.IsFaulted)
                        {
                            // On success the popup is closed by clearing the shared information
                            // screen, and side-menu swipes are turned back on.
                            ScreenMessage(false, string.Empty);
                            RootPageViewModel.Instance.InformationScreen = null;
                            RootPageViewModel.Instance.InformationScreenVisible = false;
                            Menu.Instance.IsGestureEnabled = true;
                            return;
                        }

                        // On failure the overlay is removed but the popup stays open with Save and
                        // Cancel shown, so the user can retry or close.
                        ScreenMessage(false, string.Empty);
                        RootPageViewModel.Instance.InformationScreenVisible = true;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Save.IsVisible = true;
                            Cancel.IsVisible = true;
                            DateTimeStamp.IsVisible = false;
                            GeoLocation.IsVisible = false;
                            Altitude.IsVisible = false;
                        });
                    });
                    return;
                }

                _tokenSource.Cancel();
                task.Wait(_tokenSource.Token);
            }
            else
            {
                Display.DisplayMessage(string.Empty, "Turn on location servives\nfor security verification of\nsignature captures as well\nas route to site capabilities", "OK");
            }
        }

        /// <summary>
        /// Fills the timestamp, position and altitude labels and hides the Save and Cancel buttons.
        /// A null position leaves the values blank because of the null-conditional access.
        /// </summary>
        private async Task<global::Xamarin.Essentials.Location> GetLocation()
        {
            var location = await GeoLocations.GetGeoLocation(true).ConfigureAwait(false);
            // Label updates go to the main thread because the awaited lookup may resume on a
            // background thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                DateTimeStamp.Text = $"{Constants.SignatureTimestamp}: {location?.Timestamp.ToLocalTime()} {Constants.SignatureAccuracy}: {location?.Accuracy}" ;
                GeoLocation.Text = $"{Constants.SignatureLongitude}: {location?.Longitude} {Constants.SignatureLatitude}: {location?.Latitude}";
                Altitude.Text = $"{Constants.SignatureAltitude}: {location?.Altitude}";
                PadView.ClearText = string.Empty;
                Save.IsVisible = false;
                Cancel.IsVisible = false;
                DateTimeStamp.IsVisible = true;
                GeoLocation.IsVisible = true;
                Altitude.IsVisible = true;
                Cancel.IsVisible = false;
                DateTimeStamp.IsVisible = true;
                GeoLocation.IsVisible = true;
                Altitude.IsVisible = true;
            });

            return location;
        }

        private static void ScreenMessage(bool visible, string message)
        {
            // The information screen is hidden while the overlay shows and shown again when it is
            // cleared, so a single call switches both states.
            RootPageViewModel.Instance.InformationScreenVisible = !visible;

            RootPageViewModel.Instance.OverlayVisible = visible;
            RootPageViewModel.Instance.ActivityVisible = visible;
            RootPageViewModel.Instance.MessageVisible = visible;
            RootPageViewModel.Instance.MessageValue = message;
        }

        private AttachmentsModel CreateAttachment(byte[] bytes, string filename)
        {
            // The whole image goes in a single chunk starting at offset 0, with TotalSize equal to
            // the byte count.
            return new AttachmentsModel
            {
                BusObId = _readResponse.BusObId,
                BusObRecId = _readResponse.BusObRecId,
                FileName = filename,
                Body = bytes,
                Offset = 0,
                TotalSize = bytes.Length
            };
        }

        /// <summary>
        /// Closes the popup without saving; fields already written to the record by an earlier
        /// failed save stay in it.
        /// </summary>
        private void Cancel_OnClicked(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.InformationScreen = null;
            RootPageViewModel.Instance.InformationScreenVisible = false;
            Menu.Instance.IsGestureEnabled = true;
        }

        #endregion
    }
}
