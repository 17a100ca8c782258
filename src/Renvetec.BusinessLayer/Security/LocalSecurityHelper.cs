/*
 * Authenticates a user and obtains a licence, preferring local data where it exists. Auth accepts
 * a password that is a GUID naming an existing data folder as a local login and otherwise asks the
 * remote client. GetLicenceAsync fetches the licence remotely and stores it in the user's licence
 * file, falling back to that stored file when the fetch or its check fails.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Cloud;
using Renvetec.Common.Cloud;
using Renvetec.Framework;
using Renvetec.Security.Licence;

namespace Renvetec.BusinessLayer.Security
{
	public class LocalSecurityHelper: ISecurityHelper
	{

		public async Task<AuthResult> Auth(AuthRequest authRequest)
		{
            // Online logins first compute the cloud server attribution and clear the request's IP
            // before it is sent.
            if (!authRequest.Offline)
            {
                var attributionHelper = new ServerCloudServerAttributionHelper();
                attributionHelper.ComputeCloudServerAttribution();
                authRequest.IP = null;
            }

		    Guid g;
			AuthResult result=null;
			var client = new RenvetecClient();

			// A GUID password whose folder exists under the data root logs in locally with that
			// GUID as key; the login is still reported through AuthLog.
			if (Guid.TryParse(authRequest.Password, out g))
			{
				if (Directory.Exists(Path.Combine(UserPaths.RenvetecData, authRequest.Password)))
				{
					result = new AuthResult() { Key = g };
					client.AuthLog(authRequest, g);
				}
				
			}

			if (result == null)
				result = await client.Auth(authRequest);

		    return result;
		}

		public async Task<LicenceResult> GetLicenceAsync(LicenceRequest licenceRequest)
		{
			var licenceResult = new LicenceResult();
			var licenceManager = new LicenceManager();
		    var userPath = new UserPaths(licenceRequest.AuthKey);
            try
            {
                // A failed host check returns at once, skipping the stored-file fallback below.
                if (!LicenceManager.IsHostsOk())
                {
                    licenceResult.ErrorCode = ErrorCode.UnknowComputerName;
                    return licenceResult;
                }

                var client = new RenvetecClient();
                licenceResult = await client.GetLicenceAsync(licenceRequest);
                var licence = licenceResult.Licence;

                // Only a licence that loads for the request's email is written, creating the
                // folder if needed; a failed load or an exception falls through to the stored
                // copy.
                if (licenceManager.Load(licence, licenceRequest.Email))
                {
                    var licenceFolder = Path.GetDirectoryName(userPath.LicencePath);
                    if (licenceFolder != null && !Directory.Exists(licenceFolder))
                        Directory.CreateDirectory(licenceFolder);
                    File.WriteAllText(userPath.LicencePath, licence);
                    return licenceResult;
                }

            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().Error("Unable to /GetLicenceAsync", ex); 
            }
           
            try
            {
                string licence = File.ReadAllText(userPath.LicencePath);
                if (licenceManager.Load(licence, licenceRequest.Email))
                {
                    licenceResult.ErrorCode = ErrorCode.Success;
                    licenceResult.Licence = licence;
                    return licenceResult;

                }
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().Error("Unable to find Licence file", ex);                              
            }

			// Reached when neither the remote nor the stored licence loads; the result may still
			// carry the licence text returned by the remote call.
			licenceResult.ErrorCode = ErrorCode.UnknowComputerName;
			return licenceResult;	
		}		
	}
}
