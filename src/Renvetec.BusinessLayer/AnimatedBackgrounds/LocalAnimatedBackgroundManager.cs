/*
 * Serves animated background lookups by calling the Renvetec API with the local server API key.
 * Init stores the user paths handed over by the factory. Lookups that fail are logged and return
 * null, so callers treat a missing id the same as a failed call.
 */
namespace Renvetec.BusinessLayer.AnimatedBackgrounds
{
    using System;
    using Renvetec.BusinessLayer.Api;
    using Renvetec.Common;
    using Renvetec.DataAccessLayer.Repositories;
    using ServiceStack.Logging;
    using Microsoft.Practices.ServiceLocation;

    public class LocalAnimatedBackgroundManager : IAnimatedBackgroundManager
    {
        #region Fields (1)

        private IUserPaths _userPaths;
        #endregion Fields

        #region Public Methods (4)

        public void Init(IUserPaths userpath)
        {
            _userPaths = userpath;
        }

        public byte[] ReadAllBytes(string animatedBackgroundId)
        {
            try
            {
                return null;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// An empty or null key returns null without a network call; a null result or any
        /// non-Success code is logged and also returns null.
        /// </summary>
        public string GetAnimatedBackgroundId(string scraperId)
        {
            if (string.IsNullOrEmpty(scraperId))
            {
                return null;
            }

            var renvetecClient = new RenvetecClient();
            var request = new Renvetec.Api.Common.Requests.GetAnimatedBackgroundIdRequest()
            {
                ApiKey = ApiKeys.LocalServer,
                ScraperId = scraperId
            };
            var result = renvetecClient.GetAnimatedBackgroundId(request);
            if (result == null || result.ErrorCode != Renvetec.Api.Common.ErrorCode.Success)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error("RenvetecClient.GetDefaultSoundtrackId for scraperId : " + scraperId + " failed");
                return null;
            }
            return result.AnimatedBackgroundId;
        }

        /// <summary>
        /// The parameter is sent as the scraper key, which matches what the helper passes, namely
        /// the key built from item type and ZMediaDb id.
        /// </summary>
        public long GetAnimatedBackgroundLastModificationTicks(string animatedBackgroundId)
        {
            var renvetecClient = new RenvetecClient();
            var request = new Renvetec.Api.Common.Requests.GetAnimatedBackgroundLastModificationTicksRequest()
            {
                ApiKey = ApiKeys.LocalServer,
                AnimatedBackgroundScraperId = animatedBackgroundId

            };
            var result = renvetecClient.GetAnimatedBackgroundLastModificationTicks(request);
            return result.AnimatedBackgroundLastModificationTicks;
        }
        #endregion Public Methods
    }
}
