/*
 * Reply returning PicturesToPreloadInMenu entries from the Containers namespace plus an ErrorCode;
 * the array is null unless the sender fills it.
 */
using Renvetec.Api.Common.Containers;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class FirstPagesPicturesResult : IResult
    {
        [DataMember]
        public PicturesToPreloadInMenu[] PicturesToPreloadInMenus { get; set; }
        
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
