/*
 * Maps module Guids to integer positions. As a dictionary, it holds at most one position for each
 * module.
 */
using System;
using System.Collections.Generic;

namespace Renvetec.Api.Common.Requests
{
    public class ModulesPositionsRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Dictionary<Guid, int> Positions { get; set;}
    }
}
