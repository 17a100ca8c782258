/*
 * Category kinds; Video is 0 and Custom is 2, so no member has value 1.
 */
using Renvetec.Api.Common;

namespace Renvetec.Api.Common
{
    public enum CategoryType
    {
        Video,
        Custom = 2
    }
}
