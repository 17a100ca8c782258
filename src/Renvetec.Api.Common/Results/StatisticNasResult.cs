/*
 * NAS statistics reply: a per-drive list of NAS.StatisticsObject, a NAS type flag with a token
 * string, temperature stats and an array of Drive entries, next to an ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class StatisticNasResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// For each drives :
        /// key: drive name
        /// value: KO (occupied), K1 (remaining), Byte (allocated size to plugin)
        /// </summary>
        [DataMember]
        public List<NAS.StatisticsObject> StatisticsObject { get; set; }

        [DataMember]
        public bool IsRenvetecNAS { get; set; }

        [DataMember]
        public string RenvetecNASToken { get; set; }

        [DataMember]
        public NAS.TemperatureStat TemperatureStats { get; set; }

        [DataMember]
        public Drive[] Drives { get; set; }
    }
    /// <summary>
    /// Drive holds only identity strings, a name and a volume label, with no sizes; the size
    /// figures travel in StatisticsObject.
    /// </summary>
    [DataContract]
    public class Drive
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string VolumeLabel { get; set; }
    }
}
