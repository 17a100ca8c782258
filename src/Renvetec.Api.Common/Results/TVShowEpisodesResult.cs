/*
 * Reply with an ErrorCode and a List of Episode objects, null unless the sender fills it.
 */
using Renvetec.Api.Common;
using Renvetec.Api.Common.Containers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class TVShowEpisodesResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public List<Episode> Episodes { get; set; }
    }
}
