// Stand-in for the Xam.Plugin.Media package: only the members this app calls.
// Camera and gallery both deliver the image file named by the environment variable VELVOTEC_PHOTO,
// as is (size and quality options are not applied); unset or missing file means the user cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice { Rear, Front }

    public enum PhotoSize { Small, Medium, Large, Full, Custom }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path ?? throw new ArgumentNullException(nameof(path));

        public string Path { get; }

        /// <summary>Opens the file afresh on every call; the caller owns the stream.</summary>
        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly Lazy<IMedia> Instance = new Lazy<IMedia>(() => new EnvironmentMedia());

        public static IMedia Current => Instance.Value;
    }

    sealed class EnvironmentMedia : IMedia
    {
        const string Variable = "VELVOTEC_PHOTO";

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            return Task.FromResult(Deliver());
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Deliver());

        static MediaFile Deliver()
        {
            var path = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                return null;
            return new MediaFile(System.IO.Path.GetFullPath(path));
        }
    }
}
