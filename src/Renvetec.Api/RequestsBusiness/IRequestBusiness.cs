/*
 * Contract for turning any API request into its result.
 */
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;

namespace Renvetec.Api.RequestsBusiness
{
    public interface IRequestBusiness
    {
        IResult GetResultFromRequest(IRequest request);
    }
}
