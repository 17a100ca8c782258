/*
 * A tri-state for technical info: Unknown (0), FalseInfo (1) or TrueInfo (2).
 */
namespace Renvetec.Api.Common
{
    public enum TechnicalInfoTypeEnum
    {
        Unknown,
        FalseInfo,
        TrueInfo
    }
}
