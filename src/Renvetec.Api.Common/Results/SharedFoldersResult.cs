/*
 * Reply with an array of FolderInfo entries and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class SharedFoldersResult : IResult
    {
        [DataMember]
        public FolderInfo[] Folders { get; set; }
        

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
