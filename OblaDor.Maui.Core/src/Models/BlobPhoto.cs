/*
 * Entity holding raw image bytes along with a photo id and a token. The copy constructor shares
 * the blob array with its source instead of cloning it.
 */
namespace OblaDor.Maui.Core.Models
{
    public class BlobPhoto : Entity
    {
        public byte[]? blob { get; set; }
        public string? photo_id { get; set; }
        public string? token { get; set; }

        public BlobPhoto()
        {
        }

        // Copy constructor
        public BlobPhoto(BlobPhoto blobPhoto) : base(blobPhoto)
        {
            blob = blobPhoto.blob;
            photo_id = blobPhoto.photo_id;
            token = blobPhoto.token;
        }
    }
}
