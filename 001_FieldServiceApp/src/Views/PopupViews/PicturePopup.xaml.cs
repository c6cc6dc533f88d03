/*
 * Code-behind for a popup that attaches a photo to the business object record in the given
 * ReadResponse, either from the camera or from the device gallery. Both button handlers follow the
 * same path: require four permissions, ask for an attachment type from the local SQLite lookup
 * table, build a file name, obtain the image bytes, and stamp the record's "Stat_DateTimePhoto"
 * field. They then hand an AttachmentsModel and a SaveRequest to UploadAttachments on a worker
 * thread. UploadAttachments swaps the popup for a progress overlay on the UI thread, uploads the
 * attachment and then the record, stores the record locally, logs out of the service API, and
 * restores the popup.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.Enum;
using static FieldServiceApp.Models.StaticData;
using FieldServiceApp.Models.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
// ReSharper disable UnusedParameter.Local

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicturePopup
    {
        /// <summary>
        /// The record the picture is attached to; both handlers read its ids and write the photo
        /// timestamp into its Fields.
        /// </summary>
        private readonly ReadResponse _readResponse;

        public PicturePopup(ReadResponse readResponse)
        {
            _readResponse = readResponse;
            InitializeComponent();
        }

        /// <summary>
        /// Captures a new photo at medium size with 75 percent JPEG compression and uploads it as
        /// an attachment.
        /// </summary>
        public async void TakePhoto_OnClicked(object sender, EventArgs e)
        {
            // Returns before any prompt if any one of the four permissions is refused;
            // GetPermissions has already told the user which one.
            if (!await GetPermissions())
            {
                return;
            }

            // The action sheet choices are the Type values of every row in the local
            // AttachmentType lookup table.
            var selectTypeArray = new SqlBusinessObject().GetTable<Helpers.Sqlite.SqlModels.BusinessObjects.Lookup.AttachmentType>().Select(type => type.Type).ToArray();
            var uploadType = await Application.Current.MainPage.DisplayActionSheet("Select upload type", "Cancel", null, selectTypeArray);
            // Only the exact "Cancel" button text stops here; any other returned choice becomes
            // the prefix of the file name.
            if (uploadType == "Cancel")
            {
                return;
            }

            var dateTime = DateTime.Now;
            // The time parts are written without leading zeros, so minute 5 appears as "5", not
            // "05". An example name is type, underscore, public id, underscore, the concatenated
            // time digits, then "_0_.jpg".
            var filename = $@"{uploadType}_{_readResponse.BusObPublicId}_{dateTime.Year}{dateTime.Month}{dateTime.Day}{dateTime.Hour}{dateTime.Minute}{dateTime.Second}_0_.jpg";
            var options = new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium, //Medium
                CompressionQuality = 75,
                Name = filename
            };
            // ConfigureAwait(false) lets the rest of this handler run off the UI thread; the later
            // UI changes are marshalled inside UploadAttachments.
            var mediaFile = await CrossMedia.Current.TakePhotoAsync(options).ConfigureAwait(false);
            if (mediaFile == null)
            {
                return;
            }

            var stream = mediaFile.GetStream();
            // Sizes one buffer to the whole stream, so the entire image is held in memory as a
            // single attachment body.
            var bytes = new byte[stream.Length];
            await stream.ReadAsync(bytes, 0, (int)stream.Length);
            // Formats the capture time with the service's configured culture and writes it into
            // the record before the save request copies Fields. This way the timestamp is sent
            // with the record update.
            _readResponse.SetFieldInformation(dateTime.ToString(CultureInfo.GetCultureInfo(ActiveServiceInfo.CsmCulture)), "Stat_DateTimePhoto", true);

            var newAttachment = CreateAttachments(_readResponse, filename, bytes);

            // Fields is the same collection as on _readResponse, so it already contains the photo
            // timestamp set above.
            var saveRequest = new SaveRequest
            {
                BusObId = _readResponse.BusObId,
                BusObPublicId = _readResponse.BusObPublicId,
                BusObRecId = _readResponse.BusObRecId,
                CacheScope = null,
                CacheKey = string.Empty,
                Fields = _readResponse.Fields,
                Persist = true
            };

            using (var cts = new CancellationTokenSource())
            {
                // UploadAttachments makes synchronous upload calls, so it runs on the thread pool
                // to keep the UI responsive while the handler awaits it.
                var task = Task.Run(() =>
                {
                    UploadAttachments(newAttachment, saveRequest, _readResponse);
                }, cts.Token);

                if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                {
                    return;
                }
                cts.Cancel();
                task.Wait(cts.Token);
            }
        }

        /// <summary>
        /// Packs the whole image as one chunk. For a 250000-byte photo, Offset is 0 and TotalSize
        /// is 250000.
        /// </summary>
        private static AttachmentsModel CreateAttachments(ReadResponse readResponse, string filename, byte[] bytes)
        {
            return new AttachmentsModel
            {
                BusObId = readResponse.BusObId,
                BusObRecId = readResponse.BusObRecId,
                FileName = filename,
                Body = bytes,
                Offset = 0,
                TotalSize = bytes.Length
            };
        }

        /// <summary>
        /// Checks camera, location, storage read and storage write in that order, stopping at the
        /// first status other than Granted. It shows a message naming that status and returns
        /// false; it returns true only when all four are granted.
        /// </summary>
        private static async Task<bool> GetPermissions()
        {
            var status = await Helpers.Permissions.CheckAndRequestPermissionAsync<Xamarin.Essentials.Permissions.Camera>(new Xamarin.Essentials.Permissions.Camera());
            if (status != PermissionStatus.Granted)
            {
                Display.DisplayMessage("Camera Permissions not set", "The camera permissions are set to: " + status + ".\nTo continue please allow for camera access", "OK");
                return false;
            }

            status = await Helpers.Permissions.CheckAndRequestPermissionAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>(new Xamarin.Essentials.Permissions.LocationWhenInUse());
            if (status != PermissionStatus.Granted)
            {
                Display.DisplayMessage("Location Permissions not set", "The GPS permissions are set to: " + status + ".\nTo continue please allow for GPS access", "OK");
                return false;
            }

            status = await Helpers.Permissions.CheckAndRequestPermissionAsync<Xamarin.Essentials.Permissions.StorageRead>(new Xamarin.Essentials.Permissions.StorageRead());
            if (status != PermissionStatus.Granted)
            {
                Display.DisplayMessage("Read Permissions not set", "The Read permissions are set to: " + status + ".\nTo continue please allow for storage access", "OK");
                return false;
            }

            status = await Helpers.Permissions.CheckAndRequestPermissionAsync<Xamarin.Essentials.Permissions.StorageWrite>(new Xamarin.Essentials.Permissions.StorageWrite());
            if (status != PermissionStatus.Granted)
            {
                Display.DisplayMessage("Write Permissions not set", "The Write permissions are set to: " + status + ".\nTo continue please allow for storage access", "OK");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs off the UI thread, so every visibility change goes through BeginInvokeOnMainThread.
        /// The order is attachment upload, record update, local store, then logout.
        /// </summary>
        public void UploadAttachments(AttachmentsModel attachment, SaveRequest saveRequest, ReadResponse readResponse)
        {
            // Queued rather than awaited, so the uploads below may begin before the overlay is
            // drawn.
            Device.BeginInvokeOnMainThread(() =>
            {
                //Hide Popup
                RootPageViewModel.Instance.PopupVisible = false;
                Task.Delay(100);

                //Show updating overlay
                RootPageViewModel.Instance.OverlayVisible = true;
                RootPageViewModel.Instance.ActivityVisible = true;
                RootPageViewModel.Instance.ProgressVisible = true;
                RootPageViewModel.Instance.ProgressValue = "Uploading attachment...";
            });

            try
            {
                new LanneviaUpload().ManualAttachmentUpload(attachment);
                new LanneviaUpload().ManualBusinessObjectUpload(UploadType.Update, saveRequest);

                // Stores the record locally only after both uploads returned without throwing.
                new SqlBusinessObject().StoreOrUpdateLanneviaObject(readResponse);

                // Ends the service session; skipped, like the local store, if any earlier step
                // throws.
                Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
            }
            catch (Exception e)
            {
                // Any exception stops the remaining steps; its message is shown and control falls
                // through to restore the UI.
                Display.DisplayMessage("Upload error...", e.Message, "OK");
            }

            // Runs after both success and failure, so the overlay never stays up. The popup is
            // shown again so another picture can be added.
            Device.BeginInvokeOnMainThread(() =>
            {
                //hide overlay
                RootPageViewModel.Instance.OverlayVisible = false;

                //Show popup
                RootPageViewModel.Instance.PopupVisible = true;

                //Hide progress
                RootPageViewModel.Instance.ActivityVisible = false;
                RootPageViewModel.Instance.ProgressVisible = false;
                RootPageViewModel.Instance.ProgressValue = string.Empty;
            });
        }

        /// <summary>
        /// Same flow as TakePhoto_OnClicked, but it takes an existing image at full size with no
        /// compression settings. It also first checks that the media plugin can pick photos.
        /// </summary>
        private async void ChooseAttachment_OnClicked(object sender, EventArgs e)
        {

            if (!await GetPermissions())
            {
                return;
            }

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK").ConfigureAwait(false);
                return;
            }

            var selectTypeArray = new SqlBusinessObject().GetTable<Helpers.Sqlite.SqlModels.BusinessObjects.Lookup.AttachmentType>().Select(type => type.Type).ToArray();
            var uploadType = await Application.Current.MainPage.DisplayActionSheet("Select upload type", "Cancel", null, selectTypeArray);
            if (uploadType == "Cancel")
            {
                return;
            }
            var dateTime = DateTime.Now;
            var filename = $@"{uploadType}_{_readResponse.BusObPublicId}_{dateTime.Year}{dateTime.Month}{dateTime.Day}{dateTime.Hour}{dateTime.Minute}{dateTime.Second}_0_.jpg";
            // Here the file name is not passed to the picker; it is used only as the attachment
            // name.
            var mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Full //Full
            }).ConfigureAwait(true);
            if (mediaFile == null)
            {
                return;
            }

            var stream = mediaFile.GetStream();
            var bytes = new byte[stream.Length];
            // From this point the continuation may run off the UI thread, as in the camera path.
            await stream.ReadAsync(bytes, 0, (int)stream.Length).ConfigureAwait(false);
            _readResponse.SetFieldInformation(dateTime.ToString(CultureInfo.GetCultureInfo(ActiveServiceInfo.CsmCulture)), "Stat_DateTimePhoto", true);

            var newAttachment = CreateAttachments(_readResponse, filename, bytes);

            var saveRequest = new SaveRequest
            {
                BusObId = _readResponse.BusObId,
                BusObPublicId = _readResponse.BusObPublicId,
                BusObRecId = _readResponse.BusObRecId,
                CacheScope = null,
                CacheKey = string.Empty,
                Fields = _readResponse.Fields,
                Persist = true
            };
            using (var cts = new CancellationTokenSource())
            {
                var task = Task.Run(() =>
                {
                    UploadAttachments(newAttachment, saveRequest, _readResponse);
                }, cts.Token);

                if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                {
                    return;
                }
                cts.Cancel();
                task.Wait(cts.Token);
            }
        }

        /// <summary>
        /// Hides both overlay and popup and clears PopupScreen so the root page no longer holds
        /// this popup.
        /// </summary>
        private void Close_OnTapped(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.OverlayVisible = false;
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.PopupScreen = null;
        }
    }
}
