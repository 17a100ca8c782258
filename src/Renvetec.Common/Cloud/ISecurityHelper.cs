/*
 * Defines asynchronous authentication and licence retrieval, each taking a request object and
 * returning its result.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;

namespace Renvetec.Common.Cloud
{
	public interface ISecurityHelper
	{
		Task<AuthResult> Auth(AuthRequest authRequest);

		Task<LicenceResult> GetLicenceAsync(LicenceRequest licenceRequest);
	}
}
