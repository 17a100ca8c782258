/*
 * Asks for a collection's modules, narrowed by a ModuleRequestSubSet value and two feature flags;
 * both flags are false unless set.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ModulesRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public ModuleRequestSubSet ModuleRequestSubSet { get; set; }
        public bool IsExplorerAndMusicEnabled { get; set; }
        public bool IsTrinnovEnabled { get; set; }
    }
}
