/*
 * Plain implementation of IMediaInfos carrying an id, a path and a hash.
 */
using System;
using Renvetec.Common;

namespace Renvetec.DataAccessLayer.DataAccessObjects
{
	public class MediaInfos : IMediaInfos
	{
        public Guid Id { get; set; }
		public string Path { get; set; }
		public string Hash { get; set; }
	}
}
