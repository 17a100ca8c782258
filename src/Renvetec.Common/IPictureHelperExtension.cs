/*
 * Scales an image size to cover a target box while keeping the source aspect ratio. For example,
 * 1920x1080 into 400x400 gives 711x400, and the wider side overflows. Integer division truncates
 * the computed side.
 */
namespace Renvetec.Common
{
	// ReSharper disable once InconsistentNaming
	public static class IPictureHelperExtension
	{
		public static Size ResizeUniformToFill(this IPictureHelper me, int oldWidth, int oldHeight, int width, int height)
		{
			var sourceApect = (float) oldWidth/oldHeight;
			var targetRatio = (float) width/height;

			if (sourceApect > targetRatio)
			{
				var newWidth = height*oldWidth/oldHeight;
				return new Size {Width = newWidth, Height = height};
			}
			else
			{
				var newHeight = width*oldHeight/oldWidth;
				return new Size {Width = width, Height = newHeight};
			}
		}
	}
}
