// Stand-in for Plugin.Media: the camera. PELVOVIO_CAMERA=off means the phone has none; taking a
// photo asks for the camera and storage permissions and fails without them; a photo is a blank
// placeholder image written to the app's data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        /// <summary>A 1x1 white PNG.</summary>
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => Environment.GetEnvironmentVariable("PELVOVIO_CAMERA") != "off";
        public bool IsTakePhotoSupported => IsCameraAvailable;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (!IsCameraAvailable)
                throw new NotSupportedException("No camera available.");
            if (CrossPermissions.Current.RequestPermissionAsync<CameraPermission>().Result != PermissionStatus.Granted
                || CrossPermissions.Current.RequestPermissionAsync<StoragePermission>().Result != PermissionStatus.Granted)
                throw new UnauthorizedAccessException("Camera and storage permissions are required.");
            var dir = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "Pictures");
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
            // Writes the same fixed image every time and never returns null, while the real
            // Plugin.Media opens the camera app, returns the photo taken, and gives null if the
            // user cancels.
            File.WriteAllBytes(path, BlankPng);
            return Task.FromResult(new MediaFile(path));
        }
    }
}
