using System;
using System.Collections.Generic;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Helpers;
using Renvetec.BusinessLayer.Configuration;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.Api
{
    /// <summary>
    /// Asks the cloud servers of the current cloud version, in turn, which server this server must use,
    /// and gives its address to the client of the cloud
    /// </summary>
    public class ServerCloudServerAttributionHelper
    {
        public bool ComputeCloudServerAttribution()
        {
            var configuration = ConfigurationManager.Configuration;
            var helper = new CloudServerAttributionHelper(configuration.CloudServerHostFormat, configuration.OldCloudServerHostFormat);
            var renvetecClient = new RenvetecClient();

            // Hosts are tried in list order. The first one that answers Success with a non-empty
            // address is kept, and the rest are not asked.
            foreach (var host in helper.GetCloudServersUrlList(RenvetecClient.GetCurrentCloudVersion()))
            {
                var address = host.StartsWith("http") ? host : "http://" + host + "/";
                var result = renvetecClient.GetServerAttributionTask(address);
                if (result != null && result.ErrorCode == ErrorCode.Success && !string.IsNullOrEmpty(result.ServerAddress))
                {
                    RenvetecClient.SetServerUrl(result.ServerAddress);
                    return true;
                }
            }

            // This is reached when every host failed or the list was empty. The server URL is left
            // unchanged.
            LogFormater.LogMessage(LogType.Warning, null, null, null, new List<string> { "Aucun serveur du cloud n'a répondu" }, new List<Tags> { Tags.Cloud });
            return false;
        }
    }
}
