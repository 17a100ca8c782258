using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    /// <summary>
    /// Outcome plus diagnostics: the Exception text and the list of mount steps.
    /// </summary>
    [DataContract]
    public class TestStorageResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Last string of TestStorage
        /// </summary>
        [DataMember]
        public string Exception { get; set; }

        /// <summary>
        /// list of string tested on mount, if last fail position identified by lastValue
        /// </summary>
        [DataMember]
        public string[] Steps { get; set; }
    }
}
