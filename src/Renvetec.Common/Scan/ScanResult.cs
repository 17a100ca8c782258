/*
 * Collects scan output in three lists. The constructor creates each one empty, so callers can add
 * items without null checks. ExistingMedias is exposed only on the class, not through IScanResult.
 */
using System.Collections.Generic;
using Renvetec.Api.Common.Requests;
using Renvetec.Common;
using Renvetec.Common.Scan;

public class ScanResult : IScanResult
{
	public ScanResult()
	{
		NewMedias = new List<NewMedia>();
		ExistingMedias = new List<IMediaInfos>();
		ScannedMedias = new List<string>();
	}

	public List<string> ScannedMedias { get; private set; }

	public List<NewMedia> NewMedias { get; private set; }

	public List<IMediaInfos> ExistingMedias { get; private set; }
}
