using FieldServiceApp.Helpers.Swagger.Api;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.LanneviaConnector
{
    /// <summary>
    /// The Lannevia image gallery. Every call returns null when it failed; verbose shows the error.
    /// </summary>
    public class LanneviaCoreApi : LanneviaApi<CoreApi>
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so every caller uses this one.
        /// </summary>
        public static LanneviaCoreApi Instance { get; } = new LanneviaCoreApi();

        private LanneviaCoreApi()
        {
        }

        /// <summary>
        /// Returns the bytes of a gallery image.
        /// </summary>
        public byte[] CoreGetGalleryImageV1(string imageName, bool verbose = true)
        {
            return Call(api => api.CoreGetGalleryImageV1(imageName), verbose);
        }

        /// <summary>
        /// Saves an image to the gallery, or returns null when the call failed.
        /// </summary>
        public SaveGalleryImageResponse CoreSaveGalleryImageV1(SaveGalleryImageRequest saveGalleryImageRequest, bool verbose = true)
        {
            return Call(api => api.CoreSaveGalleryImageV1(saveGalleryImageRequest), verbose);
        }
    }
}
