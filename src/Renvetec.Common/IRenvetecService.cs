/*
 * Declares the service's request handlers, one Any overload per request type, so the request's
 * static type selects the handler. Put and create-empty run asynchronously; the others return
 * their result directly.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;

namespace Renvetec.Common
{
	public interface IRenvetecService
	{
		Task<PutItemResult> Any(PutItemRequest putItemRequest);

		ErrorCodeResult Any(SetScasErrorRequest setScasErrorRequest);

		ErrorCodeResult Any(SetPlaybackPositionRequest setScasErrorRequest);

		DeleteItemResult Any(DeleteItemRequest setScasErrorRequest);

		ErrorCodeResult Any(RemoveMediasRequest setScasErrorRequest);

		ScanMediasResult Any(ScanMediasRequest setScasErrorRequest);

		Task<CreateEmptyResult> Any(CreateEmptyRequest createEmptyRequest);
	}
}
