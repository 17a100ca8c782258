/*
 * Wraps the native ImageMagick library to read picture dimensions and to produce resized copies of
 * encoded image bytes. A static constructor points the library at a bundled coder folder on
 * desktop runtimes before any member runs. Every decode or resize goes through one shared lock, so
 * calls from all instances run one at a time. Failures are logged and turned into a fallback
 * string, false or null instead of being thrown.
 */
using ImageMagickSharp;
using Microsoft.Practices.ServiceLocation;
using System;
using System.IO;
using ServiceStack.Text;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.Common;

namespace Renvetec.BusinessLayer.Pictures
{
	public class ImageMagickPictureHelper : IPictureHelper
	{
		public string Name
		{
			get { return "ImageMagick"; }
		}


		public string Version()
		{
			try
			{
				var version = "ImageMagick : v" + Wand.VersionString;
				return version;
			}
			catch (Exception exception)
			{
				// The message is logged and a readable fallback is returned, so a missing native
				// library does not break version reporting.
				ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>().Error("ImageMagick Version : ", exception);
				return "ImageMagick : Not loaded";
			}
		}

		/// <summary>
		/// On the three desktop runtime types, coder modules are looked up in a "lib" folder beside
		/// this assembly, and other runtimes keep the library default. Any error here is swallowed
		/// so type initialization cannot fail.
		/// </summary>
		static ImageMagickPictureHelper()
		{
			try
			{
				switch (RenvetecController.ServerRuntimeType)
				{
					case ServerRuntimeType.WindowsDesktop:
					case ServerRuntimeType.LinuxDesktop:
					case ServerRuntimeType.OsxDesktop:
						Wand.SetMagickCoderModulePath(Path.Combine(Path.GetDirectoryName(typeof(ImageMagickPictureHelper).Assembly.Location), "lib"));
						break;
					default:
						break;
				}
			}
			catch (Exception)
			{
			}
		}

		public static bool IsLoaded
		{
			get
			{
				try
				{
					// Any exception from touching the native library, such as it failing to load,
					// reports false.
					return Wand.VersionString != null;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Static, so it serializes calls across every instance of this helper.
		/// </summary>
		private static readonly object Lock = new object();

		public byte[] GetImage(byte[] bytes, Size size)
		{
			var serviceLog = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
			lock (Lock)
			{
				try
				{
					if (bytes == null)
					{
						throw new Exception("ImageMagickPictureHelper.GetImage : bytes is null");
					}
					if (size == null)
					{
						throw new Exception("ImageMagickPictureHelper.GetImage : size is null");
					}

					using (var image = new MagickWand(bytes))
					{
						int convertShortSide = size.Width;
						int convertLongSide = size.Height;

						// Resizes to exactly the given width and height; the caller passes an
						// already computed target size. Any failure, including null input, is
						// logged and gives null.
						image.CurrentImage.ResizeImage(convertShortSide, convertLongSide, FilterTypes.LanczosFilter, 1d);
						return image.GetImageBlob();
					}
				}
				catch (Exception ex)
				{
					serviceLog.Error("PictureMagickGetSize : ", ex);
					return null;
				}
			}
		}

		public Size GetImageSize(byte[] bytes)
		{
			var serviceLog = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
			lock (Lock)
			{
				try
				{
					if (bytes == null)
					{
						throw new Exception("ImageMagickPictureHelper.GetImage : bytes is null");
					}
					var size = new Size();
					using (var image = new MagickWand(bytes))
					{
						// Only the current image's dimensions are read; a decode failure is logged
						// by message alone and gives null.
						size.Width = image.CurrentImage.Width;
						size.Height = image.CurrentImage.Height;
						return size;
					}
				}
				catch (Exception ex)
				{
					serviceLog.Error("PictureMagickGetImage : " + ex.Message);
					return null;
				}
			}
		}
	}
}
