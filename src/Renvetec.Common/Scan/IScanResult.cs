/*
 * Defines a scan's lists of scanned media paths and newly found media.
 */
using System.Collections.Generic;
using Renvetec.Api.Common.Requests;

namespace Renvetec.Common.Scan
{
	public interface IScanResult
	{
		List<string> ScannedMedias { get; }
		List<NewMedia> NewMedias { get; }
	}
}
