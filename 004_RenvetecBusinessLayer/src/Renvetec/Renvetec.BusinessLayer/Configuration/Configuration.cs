using System;

namespace Renvetec.BusinessLayer.Configuration
{
    public class Configuration
    {
        public int Port { get; set; }
        public Guid DeviceId { get; set; }
    }
}
