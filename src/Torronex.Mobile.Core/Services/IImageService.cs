/*
 * Contract for camera and photo storage: TakePhoto reports a file path through OnTookPhoto, and
 * photos are loaded, saved and thumbnailed as byte arrays.
 */
namespace Torronex.Mobile.Core.Services
{
    public delegate void TookPhoto(string path);

    public interface IImageService
    {
        byte[] GetThumbnail(int width, int height, byte[] data);
        void TakePhoto();
        byte[] GetPhoto(string filename);
        string SavePhoto(byte[] data);
        bool PhotosSupported { get; }
        bool IsCameraAvailable { get; }

        event TookPhoto OnTookPhoto;
    }
}
