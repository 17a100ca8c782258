/*
 * Holds a width and height compared by value; Equals returns false for null.
 */
using System;

namespace Renvetec.Common
{
	public class Size : IEquatable<Size>
	{
		public int Width { get; set; }

		public int Height { get; set; }

		public bool Equals(Size other)
		{
			if (other == null)
				return false;

			return Width == other.Width && Height == other.Height;
		}
	}
}
