using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// Stores an image in the Lannevia image gallery.
    /// </summary>
    [DataContract]
    public class SaveGalleryImageRequest
    {
        /// <summary>
        /// How the image is given.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ImageTypeEnum
        {
            /// <summary>
            /// Sent by name through StringEnumConverter, so renaming a member changes the text
            /// sent.
            /// </summary>
            Imported,
            File,
            Url
        }

        [DataMember(Name = "imageType")]
        public ImageTypeEnum? ImageType { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// The id of the gallery folder.
        /// </summary>
        [DataMember(Name = "folder")]
        public string Folder { get; set; }

        /// <summary>
        /// Base64 text is about a third longer than the image bytes, e.g. 3000 bytes become 4000
        /// characters.
        /// </summary>
        [DataMember(Name = "base64EncodedImageData")]
        public string Base64EncodedImageData { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// The result of storing a gallery image.
    /// </summary>
    [DataContract]
    public class SaveGalleryImageResponse
    {
        /// <summary>
        /// The name of the stored image, as used by CoreGetGalleryImageV1.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// A missing flag reads as null, not false.
        /// </summary>
        [DataMember(Name = "hasError")]
        public bool? HasError { get; set; }
    }
}
