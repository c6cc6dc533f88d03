using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.Swagger.Api
{
    /// <summary>
    /// The core operations of the Lannevia API: the image gallery.
    /// </summary>
    public class CoreApi : ApiBase
    {
        /// <summary>
        /// For byte[], CallApi returns the raw response body without JSON parsing.
        /// </summary>
        public byte[] CoreGetGalleryImageV1(string name) =>
            Get<byte[]>(nameof(CoreGetGalleryImageV1), $"/api/V1/getgalleryimage/name/{Escape(name)}");

        /// <summary>
        /// The request is sent as JSON with null members left out.
        /// </summary>
        public SaveGalleryImageResponse CoreSaveGalleryImageV1(SaveGalleryImageRequest request) =>
            Post<SaveGalleryImageResponse>(nameof(CoreSaveGalleryImageV1), "/api/V1/savegalleryimage", request);
    }
}
