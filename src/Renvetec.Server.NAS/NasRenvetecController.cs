/*
 * Adapts the local controller for NAS hosts by building the Ninject kernel from the framework and
 * Renvetec modules, and by setting fixed API key GUIDs.
 */
using System;
using CommonServiceLocator.NinjectAdapter;
using Microsoft.Practices.ServiceLocation;
using Ninject;
using Ninject.Modules;
using Renvetec.BusinessLayer;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.Common;
using Renvetec.Server.NAS.Modules;

namespace Renvetec.Server.NAS
{
    class NasRenvetecController : LocalRenvetecController
    {
        public NasRenvetecController(ServerRuntimeType NasType)
            : base(NasType)
        {
        }

        protected override void NinjectInit()
        {
            IKernel kernel = new StandardKernel();
            var locator = new NinjectServiceLocator(kernel);
            // Publishes the kernel through the common service locator, so code resolving via
            // ServiceLocator gets these same bindings; the lambda returns the same locator object
            // every call.
            ServiceLocator.SetLocatorProvider(() => locator);

            INinjectModule[] modules = {  
                new FrameworkModule(), 
                new RenvetecModule() 
            };

            kernel.Load(modules);
        }

        protected override void ApiKeysInit()
        {
            // Overwrites the shared ApiKeys values with GUIDs parsed from literals; Guid.Parse
            // throws FormatException if a literal is malformed.
            ApiKeys.LocalServer = Guid.Parse("00000000-0000-0000-0000-000000000001");
            ApiKeys.CloudServer = Guid.Parse("00000000-0000-0000-0000-000000000002");
            ApiKeys.Unity = Guid.Parse("00000000-0000-0000-0000-000000000003");
        }
    }
}
