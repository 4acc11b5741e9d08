// Stands in for the NuGet package Xam.Plugin.Media (namespaces Plugin.Media and
// Plugin.Media.Abstractions). The camera is a device that is not here: "taking a photo" writes a
// small valid JPEG (1x1 grey pixel) under the name the options give into the app's cache folder
// (FileSystem.CacheDirectory), the temporary place a phone's camera plugin leaves a photo before the
// app moves it into its own media folder, and returns that file.
using Microsoft.Maui.Storage;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Medium,
    }

    public class StoreCameraMediaOptions
    {
        /// <summary>There is no album here: the photo is only written to the cache folder.</summary>
        public bool SaveToAlbum { get; set; }

        /// <summary>The file name of the photo; a generated name is used when empty.</summary>
        public string Name { get; set; }

        /// <summary>Not applied: the stand-in photo is always 1x1.</summary>
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        /// <summary>Full path of the photo file.</summary>
        public string Path { get; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        /// <summary>The photo taken, or null when the user cancelled.</summary>
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly Lazy<IMedia> Instance = new(() => new StandInCamera());

        public static IMedia Current => Instance.Value;
    }

    internal sealed class StandInCamera : IMedia
    {
        // A complete baseline JPEG: one 8-bit grey component, 1x1 pixel, value 128.
        private static readonly byte[] OnePixelJpeg =
        [
            0xFF, 0xD8,                                                 // SOI
            0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00,       // APP0 "JFIF"
            0x01, 0x01, 0x00, 0x00, 0x01, 0x00, 0x01, 0x00, 0x00,       //   v1.1, 1:1 aspect, no thumbnail
            0xFF, 0xDB, 0x00, 0x43, 0x00,                               // DQT table 0: 64 entries of 1
            .. Enumerable.Repeat((byte)0x01, 64),
            0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x01, 0x00, 0x01,       // SOF0: 8 bit, 1x1,
            0x01, 0x01, 0x11, 0x00,                                     //   1 component (id 1, 1x1, table 0)
            0xFF, 0xC4, 0x00, 0x14, 0x00,                               // DHT DC 0: one 1-bit code -> 0
            0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0xFF, 0xC4, 0x00, 0x14, 0x10,                               // DHT AC 0: one 1-bit code -> EOB
            0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00, // SOS: component 1, tables 0/0
            0x3F,                                                       // data: DC diff 0, EOB, 1-padding
            0xFF, 0xD9,                                                 // EOI
        ];

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
        {
            ArgumentNullException.ThrowIfNull(options);
            token.ThrowIfCancellationRequested();

            // Only a file name is taken from the options, so a name cannot point outside the folder.
            var name = Path.GetFileName(options.Name);
            if (string.IsNullOrWhiteSpace(name))
            {
                name = $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}_{Guid.NewGuid():N}.jpg";
            }

            var folder = FileSystem.CacheDirectory;
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            await File.WriteAllBytesAsync(path, OnePixelJpeg, token);
            return new MediaFile(path);
        }
    }
}
