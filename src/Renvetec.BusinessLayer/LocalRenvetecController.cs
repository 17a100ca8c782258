using System;
using System.Collections.Generic;
using Renvetec.Api.Common.UdpMessage;

namespace Renvetec.BusinessLayer
{
    /// <summary>
    /// Start of a server that runs on the user's own machine (NAS, desktop): logs, dependency injection, API keys,
    /// migrations of the databases, native libraries, the HTTP service, then the licence of the web framework
    /// </summary>
    public abstract class LocalRenvetecController : RenvetecController
    {
        private readonly ServerRuntimeType _serverRuntimeType;

        protected LocalRenvetecController(ServerRuntimeType serverRuntimeType)
        {
            _serverRuntimeType = serverRuntimeType;
        }

        public override StartResult Start()
        {
            // Instance is set before the start steps run, so code reached from them can use it.
            Instance = this;

            // Each start step is keyed by the StartResult that names it. The steps are listed in
            // start order, with the licence registered last.
            return Start(_serverRuntimeType, new Dictionary<StartResult, Action>
            {
                { StartResult.LogHelperFailed, LogInit },
                { StartResult.NinjectFailed, NinjectInit },
                { StartResult.ApiKeysFailed, ApiKeysInit },
                { StartResult.InitMigrationManager, InitMigrationManager },
                { StartResult.SetNativeLibraryPath, SetNativeLibraryPath },
                { StartResult.StartServiceFailed, StartService },
                { StartResult.RegisterLicense, RegisterLicense },
            });
        }
    }
}
