/*
 * A self-hosted ServiceStack application whose services are found through the service locator.
 * Configure applies the shared ConfigureMe setup and turns off the metadata pages. At the end of
 * each request, a stored stat entry is updated. Service and uncaught exceptions are logged through
 * the locator's ILog before the base handling runs.
 */
using Funq;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using ServiceStack.Logging;
using ServiceStack.Web;
using System;
using System.Linq;
using System.Reflection;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Stats;

namespace Renvetec.Api
{
    public class RenvetecAppSelfHost : AppSelfHostBase, IRenvetecAppHost
    {
        /// <summary>
        /// This runs inside the base constructor call, so ServiceLocator.Current must already be
        /// configured and able to resolve IService instances when the host is built.
        /// </summary>
        private static Assembly[] GetAssemblies()
        {
            return ServiceLocator.Current.GetAllInstances<IService>().Select(k => k.GetType().Assembly).ToArray();
        }

        public RenvetecAppSelfHost()
            : base("Renvetec Cloud", GetAssemblies())
        {
        }

        public override void Configure(Container container)
        {
            this.ConfigureMe();

            // Feature.All minus Metadata keeps every other feature enabled.
            SetConfig(new HostConfig
            {
                EnableFeatures = Feature.All.Remove(Feature.Metadata)
            });
            
            
        }

        public void Init()
        {
            base.Init();
        }

        public void Stop()
        {
            base.Stop();
        }

        public void Dispose()
        {
            base.Dispose();
        }

        public override void OnEndRequest(IRequest request = null)
        {
            // When no "StatEntry" Guid was stored for the request, the lookup yields null and the
            // statistics are left untouched.
            var guid = (Guid?)ServiceStack.RequestContext.Instance.Items["StatEntry"];

            if (guid != null)
            {
                var statHelper = ServiceLocator.Current.GetInstance<IStatHelper>();
                statHelper.Update(guid.Value);
            }

            // The base call comes after the stats update, so the request context items are still
            // readable during that update.
            base.OnEndRequest(request);
        }


        public override object OnServiceException(IRequest httpReq, object request, Exception ex)
        {
            var log = ServiceLocator.Current.GetInstance<ILog>();
            
            log.Error("Service exception", ex);
            return base.OnServiceException(httpReq, request, ex);
        }

        public override void OnUncaughtException(IRequest httpReq, IResponse httpRes, string operationName, Exception ex)
        {
            var log = ServiceLocator.Current.GetInstance<ILog>();
            log.Error("Uncaught exception", ex);
            base.OnUncaughtException(httpReq, httpRes, operationName, ex);
        }

    }
}
