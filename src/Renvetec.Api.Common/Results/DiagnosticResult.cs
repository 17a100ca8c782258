/*
 * Diagnostic snapshot sent as a data contract: a port number, status strings for the firewall and
 * the image and media info libraries, the server type as text, the SQLite version string and an
 * ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class DiagnosticResult : IResult
    {
        [DataMember]
        public int Port { get; set; }
        [DataMember]
        public string FirewallStatus { get; set; }
        [DataMember]
        public string ImageLibStatus { get; set; }
        [DataMember]
        public string MediaInfoLibStatus { get; set; }
        [DataMember]
        public string ServerType { get; set; }
        [DataMember]
        public string SQLiteVersion { get; set; }
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
