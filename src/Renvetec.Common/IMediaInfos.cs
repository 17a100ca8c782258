/*
 * Defines a media entry's read-only id plus its path and hash.
 */
using System;

namespace Renvetec.Common
{
	public interface IMediaInfos
	{
		Guid Id { get; }

		string Path { get; set; }

		string Hash { get; set; }

	}
}
