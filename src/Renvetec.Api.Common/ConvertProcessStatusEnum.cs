/*
 * States of a conversion: Waiting, Converting, CanceledByUser, Success and Failed, valued 0 to 4.
 */
namespace Renvetec.Api.Common
{
    public enum ConvertProcessStatusEnum
    {
        Waiting,
        Converting,
        CanceledByUser,
        Success,
        Failed
    }
}
