/*
 * Registers one shared logger instance, returned on every resolve, and a transient web request
 * helper with Ninject.
 */
using Ninject.Modules;
using ServiceStack.Logging;
using Renvetec.Framework;

namespace Renvetec.Server.NAS.Modules
{
    public class FrameworkModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ILog>().ToConstant(LogHelper.GetLogger());
            Bind<IWebRequestHelper>().To<WebRequestHelper>();
        }
    }
}
