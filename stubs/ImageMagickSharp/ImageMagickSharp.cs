// Stand-in for ImageMagickSharp, the managed MagickWand wrapper (MediaBrowser/ImageMagickSharp) over a native
// ImageMagick. Only the members the ImageMagick picture helper uses; the work is handed on to the real package
// Magick.NET-Q8-AnyCPU (reading, resizing and writing images, the ImageMagick version).
using System;
using System.Globalization;
using ImageMagick;

namespace ImageMagickSharp
{
    /// <summary>Resize filters, named as ImageMagickSharp names them.</summary>
    public enum FilterTypes
    {
        LanczosFilter
    }

    /// <summary>The ImageMagick environment.</summary>
    public static class Wand
    {
        /// <summary>The version of the ImageMagick that does the work (the one inside Magick.NET).</summary>
        public static string VersionString
        {
            get { return MagickNET.ImageMagickVersion; }
        }

        /// <summary>
        /// Where ImageMagick looks for its coder modules: sets MAGICK_CODER_MODULE_PATH, as ImageMagickSharp did.
        /// Magick.NET's native library has its coders built in, so it reads images without that folder.
        /// </summary>
        public static void SetMagickCoderModulePath(string path)
        {
            Environment.SetEnvironmentVariable("MAGICK_CODER_MODULE_PATH", path);
        }
    }

    /// <summary>An image read from memory.</summary>
    public class MagickWand : IDisposable
    {
        private readonly MagickImage _image;

        private readonly ImageWand _currentImage;

        private bool _disposed;

        /// <summary>Reads an image (its first frame) from the bytes of an image file; throws when they are not one.</summary>
        public MagickWand(byte[] blob)
        {
            if (blob == null)
            {
                throw new ArgumentNullException(nameof(blob));
            }

            _image = new MagickImage(blob);
            _currentImage = new ImageWand(_image);
        }

        /// <summary>The image read.</summary>
        public ImageWand CurrentImage
        {
            get
            {
                ThrowIfDisposed();
                return _currentImage;
            }
        }

        /// <summary>The image written in the format it was read in (JPEG stays JPEG, PNG stays PNG).</summary>
        public byte[] GetImageBlob()
        {
            ThrowIfDisposed();
            return _image.ToByteArray();
        }

        public void Dispose()
        {
            _disposed = true;
            _image.Dispose();
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(MagickWand));
            }
        }
    }

    /// <summary>One image of a <see cref="MagickWand"/>.</summary>
    public class ImageWand
    {
        private readonly MagickImage _image;

        internal ImageWand(MagickImage image)
        {
            _image = image;
        }

        public int Width
        {
            get { return checked((int)_image.Width); }
        }

        public int Height
        {
            get { return checked((int)_image.Height); }
        }

        /// <summary>
        /// Resizes to exactly width x height (as MagickResizeImage: the aspect ratio is not kept) with that filter;
        /// blur scales the filter's support (1 = as designed, above 1 blurrier, below 1 sharper).
        /// </summary>
        public void ResizeImage(int width, int height, FilterTypes filter, double blur)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(width <= 0 ? nameof(width) : nameof(height), "ResizeImage: the size must be positive");
            }

            if (!(blur > 0) || double.IsInfinity(blur))
            {
                throw new ArgumentOutOfRangeException(nameof(blur), "ResizeImage: blur must be a positive number");
            }

            _image.FilterType = ToFilterType(filter);
            _image.SetArtifact("filter:blur", blur.ToString("R", CultureInfo.InvariantCulture));
            _image.Resize(new MagickGeometry((uint)width, (uint)height) { IgnoreAspectRatio = true });
        }

        private static FilterType ToFilterType(FilterTypes filter)
        {
            switch (filter)
            {
                case FilterTypes.LanczosFilter:
                    return FilterType.Lanczos;
                default:
                    throw new ArgumentOutOfRangeException(nameof(filter), filter, "ResizeImage: unknown filter");
            }
        }
    }
}
