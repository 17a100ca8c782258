/*
 * Holds one cast entry of an NFO record; XmlSerializer writes its three strings as the lowercase
 * elements name, role and thumb.
 */
using Renvetec.Common.Core;
using System.Xml.Serialization;

namespace Renvetec.BusinessLayer.Models.Nfo
{
    [System.Serializable]
    public class Actor: IActor
    {
        #region Implementation of IActor

        [XmlElement("name")]
        public string Name { get; set; }
        [XmlElement("role")]
        public string Role { get; set; }
        [XmlElement("thumb")]
        public string Thumb { get; set; }

        #endregion Implementation of IActor
    }
}
