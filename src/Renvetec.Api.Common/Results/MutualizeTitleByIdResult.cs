/*
 * Data contract reply for mutualizing a title by id; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class MutualizeTitleByIdResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }  
    }
}
