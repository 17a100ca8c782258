/*
 * Defines a media entry to clean up, with id, path, hash and type.
 */
using System;
using Renvetec.Models.Common;

namespace Renvetec.Common
{
	public interface IMediaToCleanUp
	{
		Guid Id { get; set; }

		string Path { get; set; }

		string Hash { get; set; }

		ItemType Type { get; set; }
	}
}
