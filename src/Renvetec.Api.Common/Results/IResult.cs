/*
 * Contract for results: each one exposes a settable ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public interface IResult
    {
        ErrorCode ErrorCode { get; set; }
    }
}
