/*
 * Lets the user replace their profile picture with a photo taken on the rear camera or picked from
 * the gallery, both capped at 256 pixels and quality 85. Each handler checks connectivity, reads
 * the image into a byte array, shows the busy overlay and runs Upload on a worker thread. Upload
 * stores the image in a remote gallery, writes the returned image name into the active user's
 * Avatar field, then reloads that user with avatar and teams into StaticData.ActiveUser and the
 * local store. Popup and overlay visibility live on the shared RootPageViewModel singleton.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FieldServiceApp.Helpers;
using FieldServiceApp.Controls;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Permissions = Xamarin.Essentials.Permissions;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePicturePopup
    {
        /// <summary>
        /// Same object as BindingContext; its profile fields are nulled after a camera upload
        /// attempt and after a successful Upload.
        /// </summary>
        private readonly ProfileViewModel _viewModel;

        public ProfilePicturePopup(ProfileViewModel profileBindingModel)
        {
            InitializeComponent();
            BindingContext = _viewModel = profileBindingModel;
        }

        /// <summary>
        /// Returns true only when the checked or requested camera status ends as Granted; any other
        /// status is shown in the message and gives false. Only the camera path calls this.
        /// </summary>
        private static async Task<bool> GetPermissions()
        {
            var status = await Helpers.Permissions.CheckAndRequestPermissionAsync(new Permissions.Camera());
            if (status == PermissionStatus.Granted)
                return true;
            Helpers.Display.DisplayMessage("Camera Permissions not set", $"The camera permissions are set to: {status}.\nTo continue please allow for camera access", "OK");
            return false;
        }

        private async void TakePhoto_OnClicked(object sender, EventArgs e)
        {   if (!Connection.IsConnectivity())
            {
                Helpers.Display.DisplayMessage("No connection", "This feature is only available when connected directly to Internet", "OK");
                return;
            }

            // Initialize runs before IsTakePhotoSupported is read, so the support flag reflects
            // the initialised plugin.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsTakePhotoSupported)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Photos Not Supported", ":( Device not available.", "OK");
                });
                return;
            }

            if (!await GetPermissions())
                return;

            // The name joins user name, day, month, year, 'T', hour, minute and second with
            // underscores and no zero padding, so a capture at 14:07:09 ends in "T_14_7_9".
            var date = DateTime.Now;
            var options = new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.MaxWidthHeight,
                CompressionQuality = 85,
                MaxWidthHeight = 256,
                Name = StaticData.ActiveUser.UserName + '_' + date.Day + '_' + date.Month + '_' + date.Year + 'T' + '_' + date.Hour + '_' + date.Minute + '_' + date.Second,
                DefaultCamera = CameraDevice.Rear,
            };
            
            var file = await CrossMedia.Current.TakePhotoAsync(options);
            // Plugin.Media returns null when the user cancels the capture, so nothing is uploaded
            // or cleared.
            if (file == null) return;

            // The buffer is sized from the stream length, which is cast to int for the read.
            var stream = file.GetStream();
            var bytes = new byte[stream.Length];
            await stream.ReadAsync(bytes, 0, (int)stream.Length);

            try
            {
                // Passing true also hides the popup while the overlay and message are shown.
                SetActivityIndicator(true, "Uploading new profile picture... ");
                using (var tokenSource = new CancellationTokenSource())
                {
                    // Upload makes blocking API calls, so it runs on the thread pool; awaiting the
                    // task rethrows any exception from it into the catch below, and the return
                    // still runs the finally.
                    var task = Task.Run(() => Upload(options, bytes), tokenSource.Token);
                    if (await Task.WhenAny(task) == task) { await task; return; }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch
            {
                // Any exception from the upload ends here; the finally still closes the popup.
                Helpers.Display.DisplayMessage("Upload error...", "There was a problem uploading your new profile picture", "OK");
            }
            finally
            {
                // Runs after success and failure alike, so the popup is always closed and the
                // master page and view model profile fields are nulled even when the upload
                // failed.
                SetActivityIndicator(false, string.Empty);
                RootPageViewModel.Instance.PopupVisible = false;
                RootPageViewModel.Instance.PopupScreen = null;

                MasterPage.Instance.MasterPageViewModel.ImgUserImage = null;
                MasterPage.Instance.MasterPageViewModel.LblCompany = null;
                MasterPage.Instance.MasterPageViewModel.LblFullName = null;
                
                _viewModel.ImgUserImage = null;
                _viewModel.LblCellNumber = null;
                _viewModel.LblCellNumber = null;
                _viewModel.LblCompany = null;
                _viewModel.LblEmail = null;
                _viewModel.LblFullName = null;
                _viewModel.LblLocation = null;
                _viewModel.LblSpecialtySkill = null;
            }
        }

        /// <summary>
        /// If the lookup by login name returns null, ActiveUser stays as it was. A non-empty Avatar
        /// value is treated as a gallery image name and its bytes are downloaded; SingleOrDefault
        /// throws if the user has more than one Avatar field.
        /// </summary>
        private static void SetNewActiveUser()
        {
            byte[] avatarImage = null;

            var updatedUser = LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3(StaticData.ActiveUser.UserName, AuthModes.Internal);
            if (updatedUser == null)
                return;
            
            var avatar = updatedUser.Fields.SingleOrDefault(x => x.Name == "Avatar");
            if (!string.IsNullOrEmpty(avatar?.Value))
                avatarImage = LanneviaCoreApi.Instance.CoreGetGalleryImageV1(avatar.Value);

            var teamsResponse = LanneviaTeamsApi.Instance.TeamsGetUsersTeamsV2(updatedUser.RecordId);

            updatedUser.Teams = teamsResponse.Teams;
            updatedUser.Avatar = avatarImage;
            // The assignment sits inside the argument, so the global active user and the stored
            // record are the same object.
            new SqlApplicationsUser().StoreOrUpdateLanneviaObject(StaticData.ActiveUser = updatedUser);
        }

        /// <summary>
        /// Targets the active user's record in the business object type that the cached "UserInfo"
        /// summary names, setting Avatar to the gallery image name among the user's current fields;
        /// Persist asks the server to save it.
        /// </summary>
        private static SaveRequest CreateUserSaveRequest(SaveGalleryImageResponse saveGalleryImageResponse)
        {
            var userInfoSummary = new SqlSummaries().GetLanneviaSummaryByName("UserInfo");
            var items = FieldItemEditor.SetFieldInformation("Avatar", saveGalleryImageResponse.Name, StaticData.ActiveUser.Fields);
            return new SaveRequest
            {
                BusObRecId = StaticData.ActiveUser.RecordId,
                BusObId = userInfoSummary.BusObId,
                Fields = items,
                Persist = true
            };
        }

        /// <summary>
        /// Only Name is read from the options; the folder is a fixed identifier and the image bytes
        /// travel as Base64 text.
        /// </summary>
        private static SaveGalleryImageRequest CreateSaveGalleryImageRequest(StoreMediaOptions storeCameraMediaOptions, byte[] bytes)
        {
            return new SaveGalleryImageRequest
            {
                ImageType = SaveGalleryImageRequest.ImageTypeEnum.Imported,
                Name = storeCameraMediaOptions.Name,
                Folder = "9443a2f7e5e6cf4ff5aeb54709a5d7e6c5dad68739",
                Base64EncodedImageData = Convert.ToBase64String(bytes),
                Description = "Uploaded Via Mobile Application"
            };
        }

        /// <summary>
        /// Gallery path: unlike the camera path it calls neither Initialize nor the permission
        /// check, and its finally only hides the overlay, which leaves the popup visible again.
        /// </summary>
        private async void ChooseAttachment_OnClicked(object sender, EventArgs e)
        {
            if (!Connection.IsConnectivity())
            {
                Helpers.Display.DisplayMessage("No connection", "This feature is only available when connected directly to Internet", "OK");
                return;
            }

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK").ConfigureAwait(false);
                return;
            }

            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions {
                PhotoSize = PhotoSize.MaxWidthHeight,
                CompressionQuality = 85,
                MaxWidthHeight = 256,
            });

            if (file == null)
                return;

            var stream = file.GetStream();
            var bytes = new byte[stream.Length];
            await stream.ReadAsync(bytes, 0, (int)stream.Length);
            // Only Name matters here because it is the only option CreateSaveGalleryImageRequest
            // reads; the picked file's name becomes the gallery image name.
            var storeCameraMediaOptions = new StoreCameraMediaOptions()
            {
                PhotoSize = PhotoSize.MaxWidthHeight,
                CompressionQuality = 85,
                MaxWidthHeight = 256,
                Name = Path.GetFileName(file.Path),
            };

            try
            {
                SetActivityIndicator(true, "Uploading new profile picture... ");
                using (var tokenSource = new CancellationTokenSource())
                {
                    var task = Task.Run(() => Upload(storeCameraMediaOptions, bytes), tokenSource.Token);
                    if (await Task.WhenAny(task) == task) { await task; return; }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch
            {
                Helpers.Display.DisplayMessage("Upload error...", "There was a problem uploading your new profile picture", "OK");
            }
            finally
            {
                SetActivityIndicator(false, string.Empty);
            }
        }

        /// <summary>
        /// Runs on a worker thread. A null or failed gallery save logs out and returns with no
        /// message, so the caller sees normal completion and shows no error.
        /// </summary>
        private void Upload(StoreMediaOptions storeCameraMediaOptions, byte[] bytes)
        {
            var galleryImageRequest = CreateSaveGalleryImageRequest(storeCameraMediaOptions, bytes);
            var saveGalleryImageResponse = LanneviaCoreApi.Instance.CoreSaveGalleryImageV1(galleryImageRequest);
            if (saveGalleryImageResponse == null || 
                saveGalleryImageResponse.HasError == true)
            {
                LanneviaServiceApi.Instance.ServiceLogoutUserV1();
                return;
            }

            var saveRequest = CreateUserSaveRequest(saveGalleryImageResponse);
            var saveResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(saveRequest);
            // This logout runs whether or not the business object save returned a response.
            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);

            if (saveResponse == null)
            {
                Helpers.Display.DisplayMessage("Upload error...", "There was a problem uploading your new profile picture", "OK");
                return;
            }

            // The user is reloaded before the cached fields are nulled, so the reload sees the new
            // Avatar value.
            SetNewActiveUser();

            MasterPage.Instance.MasterPageViewModel.ImgUserImage = null;
            MasterPage.Instance.MasterPageViewModel.LblCompany = null;
            MasterPage.Instance.MasterPageViewModel.LblFullName = null;

            _viewModel.ImgUserImage = null;
            _viewModel.LblCellNumber = null;
            _viewModel.LblCellNumber = null;
            _viewModel.LblCompany = null;
            _viewModel.LblEmail = null;
            _viewModel.LblFullName = null;
            _viewModel.LblLocation = null;
            _viewModel.LblSpecialtySkill = null;
            Helpers.Display.DisplayMessage("Upload successful", "Profile picture successfully uploaded to Lannevia..", "OK");
        }

        /// <summary>
        /// True hides the popup and shows activity, overlay and message; false reverses all of them
        /// and makes the popup visible again, so callers that want it closed must set PopupVisible
        /// false afterwards, as the camera path does.
        /// </summary>
        private static void SetActivityIndicator(bool enabled, string message)
        {
            RootPageViewModel.Instance.PopupVisible = !enabled;
            RootPageViewModel.Instance.ActivityVisible = enabled;
            RootPageViewModel.Instance.OverlayVisible = enabled;
            RootPageViewModel.Instance.MessageVisible = enabled;
            RootPageViewModel.Instance.MessageValue = message;
        }

        /// <summary>
        /// Closes the popup without touching the view model or the active user.
        /// </summary>
        private void Close_OnClicked(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.PopupScreen = null;
        }
    }
}
