/*
 * Data contract reply carrying just an ErrorCode, with no other payload.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class AddNewCultureResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
