/*
 * Reply with an ErrorCode and ButtonRefresh entries under the name ButtonToRefresh.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class RescrapToEmptyResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
        [DataMember]
        public ButtonRefresh[] ButtonToRefresh { get; set; }
    }
}
