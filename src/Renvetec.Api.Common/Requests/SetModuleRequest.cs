/*
 * Turns one module on or off through ActivationStatus; the module is identified by Guid within a
 * named collection.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetModuleRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid ModuleId { get; set; }
        public bool ActivationStatus { get; set; }
    }
}
