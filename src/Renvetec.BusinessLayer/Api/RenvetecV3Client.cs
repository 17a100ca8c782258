/*
 * Wraps the sharing API with one static async method per endpoint. Each call creates and disposes
 * a JsonServiceClient pointed at the configured SharingApiUrl and issues a GET whose parameters
 * travel in the query string. The response's error code is copied into a typed result. Any
 * exception is logged and turned into ErrorCode.Exception, so callers get a result object instead
 * of an exception.
 */
namespace Renvetec.BusinessLayer.Api
{
    using System;
    using System.Threading.Tasks;
    using ServiceStack;
    using Renvetec.Api.Common;
    using Renvetec.Api.Common.Requests;
    using Renvetec.Api.Common.Results;
    using Renvetec.Framework;

    public static class RenvetecV3Client
    {
        #region Url
        /// <summary>
        /// Read from configuration on every access, so a changed setting is picked up by the next
        /// call.
        /// </summary>
        private static string SecurityCloudUrlJson => Configuration.ConfigurationManager.Configuration.SharingApiUrl;
        #endregion

        public static async Task<ShareWithResult> ShareWith(Guid authKey, string email, string collection)
        {
            try
            {
                using (var client = new JsonServiceClient(SecurityCloudUrlJson))
                {
                    // Email and collection are escaped with Uri.EscapeDataString so characters
                    // like '@', '&' or spaces stay inside their parameter.
                    string url = string.Format("ShareWith?authKey={0}&email={1}&collection={2}", authKey, Uri.EscapeDataString(email), Uri.EscapeDataString(collection));
                    var result = await client.GetAsync<ErrorCodeResult>(url);
                    return new ShareWithResult() { ErrorCode = result.ErrorCode };
                }
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().Error("Unable to /ShareWith", ex);
                return new ShareWithResult() { ErrorCode = ErrorCode.Exception };
            }
        }

        public static async Task<DeclareServer> DeclareServer(Guid authKey, int port, string devicename)
        {
            try
            {
                using (var client = new JsonServiceClient(SecurityCloudUrlJson))
                {
                    string url = string.Format("DeclareServer?authKey={0}&port={1}&deviceName={2}", authKey, port, devicename);
                    var result = await client.GetAsync<ErrorCodeResult>(url);
                    return new DeclareServer() { ErrorCode = result.ErrorCode };
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, failures here go through LogFormater with the auth
                // key, port and device name attached.
                LogFormater.LogMessage(LogType.Error, authKey.ToString(), "", ex, new System.Collections.Generic.List<string>() { "RenvetecV3Cient DeclareServer", string.Format("port : {0}", port), string.Format("DeviceName : {0}", devicename) }, null);
                return new DeclareServer() { ErrorCode = ErrorCode.Exception };
            }
        }

        public static async Task<SharesResult> Share(Guid authKey)
        {
            try
            {
                using (var client = new JsonServiceClient(SecurityCloudUrlJson))
                {
                    string url = string.Format("Shares?authKey={0}", authKey);
                    // The server's SharesResult is returned unchanged, so its contents and error
                    // code come straight from the API.
                    var result = await client.GetAsync<SharesResult>(url);
                    return result;
                }
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().Error("Unable to /Share", ex);
                return new SharesResult() { ErrorCode = ErrorCode.Exception };
            }
        }

        public static async Task<RemoveShareResult> RemoveShare(Guid authKey, string email)
        {
            try
            {
                using (var client = new JsonServiceClient(SecurityCloudUrlJson))
                {
                    // The email is escaped for the same reason as in ShareWith, since it can
                    // contain characters that would split the query string.
                    string url = string.Format("RemoveShare?authKey={0}&email={1}", authKey, Uri.EscapeDataString(email));
                    var result = await client.GetAsync<ErrorCodeResult>(url);
                    return new RemoveShareResult() { ErrorCode = result.ErrorCode };
                }
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().Error("Unable to /RemoveShare", ex);
                return new RemoveShareResult() { ErrorCode = ErrorCode.Exception };
            }
        }
    }
}
