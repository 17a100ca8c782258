using System;

namespace Renvetec.Api.Common.NAS
{
    public class Partition
    {
        public string Name { get; set; }
        public string VolumeLabel { get; set; }
        /// <summary>
        /// Sizes are kept as strings, so no unit or numeric form is enforced.
        /// </summary>
        public string TotalSize { get; set; }
        public string FreeSize { get; set; }
    }

    public class TemperatureStat
    {
        public string CurrentTemperature { get; set; }
        public string MaxTemperature { get; set; }
    }

    /// <summary>
    /// A disc being ripped by the NAS (read from the autorip information file).
    /// </summary>
    public class RipsInProgress
    {
        public string VolumeName { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// A plain int, and no range is enforced here.
        /// </summary>
        public int Progress { get; set; }
    }

    /// <summary>
    /// Statistics of a NAS sent to the cloud.
    /// </summary>
    public class StatNasLog
    {
        public DateTime Date { get; set; }
        public StatisticsObject Statistics { get; set; }
    }
}

namespace Renvetec.Api.Common.NAS
{
    /// <summary>
    /// The content of the autorip information file: the rips in progress
    /// </summary>
    public class RipsInProgressContainer
    {
        /// <summary>
        /// Null unless set, so callers must check it before iterating.
        /// </summary>
        public System.Collections.Generic.List<RipsInProgress> Rips { get; set; }
    }
}
