/*
 * ProjectInfo names a translation project and lists its LanguageInfo entries, each a name and an
 * English name; GetTranslateProjectsResult returns ProjectInfo entries with an IsAdmin flag and an
 * ErrorCode.
 */
using System;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ProjectInfo
    {
        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String DisplayName { get; set; }

        [DataMember]
        public LanguageInfo[] Languages { get; set; }
    }

    [DataContract]
    public class LanguageInfo
    {
        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String EnglishName { get; set; }
    }

    [DataContract]
    public class GetTranslateProjectsResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public ProjectInfo[] Projects { get; set; }

        /// <summary>
        /// Applies to the whole reply rather than to any single project.
        /// </summary>
        [DataMember]
        public bool IsAdmin { get; set; }

        
    }
}
