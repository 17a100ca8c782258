/*
 * Binds the NAS server's service interfaces to local implementations for Ninject. The path helper,
 * picture, soundtrack, collection, security, stats, browsing and cloud helpers map to NAS or local
 * classes, and the SQL cache and video lookup repositories map to local stores. Only the task and
 * scan managers are singletons. The API self-host and the service interfaces are bound here too,
 * so the kernel can build the whole server graph once this module and the framework module are
 * loaded.
 */
using Ninject.Modules;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Cache;
using Renvetec.BusinessLayer.PathHelpers;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.BusinessLayer.Scan;
using Renvetec.BusinessLayer.Security;
using Renvetec.BusinessLayer.Soundtracks;
using Renvetec.BusinessLayer.AnimatedBackgrounds;
using Renvetec.BusinessLayer.Stats;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.BusinessLayer.Collections;
using Renvetec.BusinessLayer.Cloud;
using Renvetec.BusinessLayer.BrowsingHelpers;
using Renvetec.Common;
using Renvetec.Common.Cache;
using Renvetec.Common.Cloud;
using ISqlCacheRepository = Renvetec.Models.Configuration.ISqlCacheRepository;
using LocalSqlCacheRepository = Renvetec.Models.Configuration.LocalSqlCacheRepository;
using Renvetec.Common.Core;
using Renvetec.BusinessLayer.Models.Nfo;
using ServiceStack;
using Renvetec.Api;

namespace Renvetec.Server.NAS.Modules
{
    public class RenvetecModule : NinjectModule
    {
        public override void Load()
        {
            // IPathHelper
            Bind<IPathHelper>().To<NasPathHelper>();

            //Cache
            Bind<IWebCache>().To<WebCache>();

            // Pictures
            Bind<IPictureHelper>().To<ImageMagickPictureHelper>();
            // Each manager and helper below resolves to its Local implementation, and none has a
            // scope, so Ninject builds a new instance on every resolve.
            Bind<IPictureManager>().To<LocalPictureManager>();
            Bind<ISoundtrackManager>().To<LocalSoundtrackManager>();
            Bind<IAnimatedBackgroundManager>().To<LocalAnimatedBackgroundManager>();
            Bind<ICollectionManager>().To<LocalCollectionManager>();
            Bind<ISecurityHelper>().To<LocalSecurityHelper>();
            Bind<IStatHelper>().To<LocalStatHelper>();
            Bind<IRequestPrivilegeHelper>().To<LocalRequestPrivilegeHelper>();
            //Api
            Bind<IRenvetecClient>().To<RenvetecClient>();
            Bind<ICloudServiceHelper>().To<LocalCloudServiceHelper>();
            Bind<IBrowsingHelper>().To<LocalBrowsingHelper>();
            // The app host resolves to the self-hosted variant, which runs the API inside this
            // process.
            Bind<IRenvetecAppHost>().To<RenvetecAppSelfHost>();
            Bind<IRenvetecService>().To<RenvetecService>();

            // These names come from the using aliases above, which pin them to the
            // Renvetec.Models.Configuration types.
            Bind<ISqlCacheRepository>().To<LocalSqlCacheRepository>();
            // The BusinessLayer prefix resolves through the enclosing Renvetec namespace to the
            // Renvetec.BusinessLayer repository interfaces.
            Bind<BusinessLayer.IVideoHashToScrapedIdRepository>().To<LocalVideoHashToScrapedIdRepository>();
            Bind<BusinessLayer.IVideoNameToScrapedIdRepository>().To<LocalVideoNameToScrapedIdRepository>();
            Bind<BusinessLayer.IVideoHashToTechnicalInfoRepository>().To<LocalVideoHashToTechnicalInfoRepository>();
            Bind<BusinessLayer.IVideoHashToSeasonEpisodeRepository>().To<LocalVideoHashToSeasonEpisodeRepository>();
            Bind<BusinessLayer.IVideoHashToTypeRepository>().To<LocalVideoHashToTypeRepository>();
            Bind<BusinessLayer.ICloudVideoIdToTitle>().To<LocalCloudVideoIdToTitle>();
            Bind<BusinessLayer.IScraperIdsRepository>().To<LocalScraperIdsRepository>();

            // Task Managers
            Bind<ITaskManager>().To<LocalTaskManager>().InSingletonScope();
            // InSingletonScope gives one scan manager for the kernel's lifetime, shared by every
            // consumer, like the task manager bound just above; all other bindings in this module
            // are transient.
            Bind<IScanManager>().To<LocalScanManager>().InSingletonScope();
            
            //Nfo
            Bind<INfoFactory>().To<NfoFactory>();

            // RenvetecService also backs IService; because the two bindings are separate and
            // transient, resolving IService and IRenvetecService yields different instances.
            Bind<IService>().To<RenvetecService>();
        }
    }
}
