/*
 * Plain data holders for a NAS statistics report. A StatisticsObject carries identifiers,
 * timestamps, internal and external IP addresses and a DHCP setting, along with arrays of Storage
 * and Partition entries. Every scalar field, including sizes, temperatures, timestamps and the
 * DHCP flag, is held as a string rather than a number or bool.
 */
namespace Renvetec.Api.Common.NAS
{
    public class StatisticsObject
    {
        public string Id { get; set; }
        public string RenvetecNASToken { get; set; }
        public string TeamViewerId { get; set; }
        public string TeamViewerIdFromReg { get; set; }
        public string SystemUpSinceStamp { get; set; }
        public string LastUpdateStamp { get; set; }
        public string InternalIp { get; set; }
        public string ExternalIp { get; set; }
        public string DHCPEnabled { get; set; }
        public Storage[] Storages { get; set; }
        public Partition[] Partitions { get; set; }
    }

    public class Storage
    {
        public string HardDiskNumber { get; set; }
        public string TotalSize { get; set; }
        public string Health { get; set; }
        public string CurrentTemperature { get; set; }
        public string PowerOnTime { get; set; }
    }
}
