/*
 * Stores and reads photos as JPEG files in the app's private files folder. The rotating SavePhoto
 * decodes the camera bytes, turns the bitmap, and re-encodes it at quality 90. It then writes the
 * result under a fresh name through the one-argument SavePhoto and raises OnTookPhoto with that
 * name, which callers later pass to GetPhoto. GetThumbnail works on bytes it is given, not on a
 * file.
 */
namespace Torronex.Mobile.Services
{
    using System;
    using System.IO;

    using Android.App;
    using Android.Graphics;
    using Android.Hardware;

    using Torronex.Mobile.Core.Services;

    /// <summary>
    /// Photos are files in the app's files folder, named by the service.
    /// </summary>
    public class ImageService : IImageService
    {
        public event TookPhoto OnTookPhoto;

        public bool PhotosSupported
        {
            get { return true; }
        }

        public bool IsCameraAvailable
        {
            get { return Camera.NumberOfCameras > 0; }
        }

        private string Folder
        {
            get { return Application.Context.FilesDir.AbsolutePath; }
        }

        /// <summary>
        /// The camera's screen (GrabPhotoView) takes the picture and hands it to SavePhoto(data, rotation).
        /// </summary>
        public void TakePhoto()
        {
        }

        public string SavePhoto(byte[] data)
        {
            // The "N" format gives 32 hex digits with no hyphens, so every photo gets its own
            // 36-character file name.
            var name = Guid.NewGuid().ToString("N") + ".jpg";
            File.WriteAllBytes(System.IO.Path.Combine(this.Folder, name), data);
            return name;
        }

        /// <summary>
        /// Turns the picture by the rotation, saves it and raises OnTookPhoto with its name.
        /// </summary>
        public void SavePhoto(byte[] data, int rotation)
        {
            var picture = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            var matrix = new Matrix();
            matrix.PostRotate(rotation);
            // For 90 or 270 degrees the new bitmap's sides swap, so 640x480 becomes 480x640. The
            // final true asks for filtered, smoother pixels.
            var turned = Bitmap.CreateBitmap(picture, 0, 0, picture.Width, picture.Height, matrix, true);

            var name = this.SavePhoto(Compress(turned));
            // Recycling waits until Compress has read the turned bitmap, and both native bitmaps
            // are freed before the event is raised.
            picture.Recycle();
            turned.Recycle();
            if (this.OnTookPhoto != null)
            {
                this.OnTookPhoto(name);
            }
        }

        public byte[] GetPhoto(string filename)
        {
            // A null name becomes an empty string, so the path is the folder itself. File.Exists
            // is false for a folder, so the result is null.
            var path = System.IO.Path.Combine(this.Folder, filename ?? string.Empty);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public byte[] GetThumbnail(int width, int height, byte[] data)
        {
            var picture = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            // The picture is stretched to exactly width by height, so its aspect ratio is not
            // kept.
            return Compress(Bitmap.CreateScaledBitmap(picture, width, height, true));
        }

        private static byte[] Compress(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                return stream.ToArray();
            }
        }
    }
}
