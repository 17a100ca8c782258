/*
 * Two data contracts: one returns a single CollectionInfo with its raw bytes, the other an array
 * of CollectionInfo entries; each has an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class DownloadCollectionFromCloudResult : IResult
    {
        [DataMember]
        public CollectionInfo CollectionInfo { get; set; }

        /// <summary>
        /// Raw collection content, sent as bytes next to the CollectionInfo.
        /// </summary>
        [DataMember]
        public byte[] CollectionBytes { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }

    [DataContract]
    public class  CollectionsFromCloudResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public CollectionInfo[] ArrayCollections { get; set; }
    }
}
