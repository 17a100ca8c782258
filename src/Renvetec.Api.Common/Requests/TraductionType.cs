/*
 * Three TraductionType formats: XML (0), JS (1) and ANDROID (2).
 */
namespace Renvetec.Api.Common.Requests
{
    public enum TraductionType
    {
        XML,
        JS,
        ANDROID
    }
}
