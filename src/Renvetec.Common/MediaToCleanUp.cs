/*
 * Implements IMediaToCleanUp as a plain data holder and adds an IsDisabled flag that the interface
 * lacks.
 */
using System;
using Renvetec.Models.Common;

namespace Renvetec.Common
{
	public class MediaToCleanUp : IMediaToCleanUp
	{
		public Guid Id { get; set; }

		public string Path { get; set; }

		public string Hash { get; set; }

		public ItemType Type { get; set; }

		public bool IsDisabled { get; set; }
	}
}
