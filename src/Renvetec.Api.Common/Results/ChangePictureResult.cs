/*
 * Reply to a picture change: an ErrorCode plus ButtonRefresh entries for the caller.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ChangePictureResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public ButtonRefresh[] ButtonsToRefresh { get; set; }
    }
}
