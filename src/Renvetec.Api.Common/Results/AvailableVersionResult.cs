/*
 * VersionInfo describes one version by platform, version string and VersionChannel;
 * AvailableVersionResult returns an array of them with an ErrorCode.
 */
using System;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class VersionInfo
    {
        [DataMember]
        public string ApplicationPlatform { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public VersionChannel Channel { get; set; }

        /// <summary>
        /// Gives just Version, so platform and channel are left out of any string form.
        /// </summary>
        public override string ToString()
        {
            return Version;
        }
    }

    [DataContract]
    public class AvailableVersionResult : IResult
    {
        [DataMember]
        public VersionInfo[] Versions { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }

}
