using System;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Api;
using Renvetec.Common;

namespace Renvetec.Api
{
    /// <summary>
    /// Checks the API key of a request: one of the applications allowed for it, or (for the requests open to them)
    /// a third party application that the cloud allows
    /// </summary>
    public static class ApiKeyHelper
    {
        /// <summary>
        /// An empty key or a null list is always rejected, even when the list holds Guid.Empty.
        /// </summary>
        public static ErrorCode CheckApiKey(Guid apiKey, params Guid[] allowedApiKeys)
        {
            return apiKey != Guid.Empty && allowedApiKeys != null && allowedApiKeys.Contains(apiKey) ? ErrorCode.Success : ErrorCode.BadApiKey;
        }

        /// <summary>
        /// Listed keys pass with no remote call. Any other key is checked once through
        /// RenvetecClient, and the answer is cached in ApiKeys.ThirdParties.
        /// </summary>
        public static ErrorCode CheckThirdPartiesAnd(Guid apiKey, params Guid[] allowedApiKeys)
        {
            if (CheckApiKey(apiKey, allowedApiKeys) == ErrorCode.Success)
                return ErrorCode.Success;
            if (apiKey == Guid.Empty)
                return ErrorCode.BadApiKey;

            // The remote check runs inside the lock, so concurrent first requests for one key make
            // a single call. A failed check is not cached and is retried on the next request.
            lock (ApiKeys.ThirdParties)
            {
                if (!ApiKeys.ThirdParties.ContainsKey(apiKey))
                {
                    var thirdParty = new RenvetecClient().CheckThirdParty(apiKey);
                    if (thirdParty == null || thirdParty.ErrorCode != ErrorCode.Success)
                        return ErrorCode.BadApiKey;
                    ApiKeys.ThirdParties[apiKey] = thirdParty;
                }
                // A cached entry decides through IsAllowed, so a known but disallowed key keeps
                // being rejected without another call.
                return ApiKeys.ThirdParties[apiKey].IsAllowed ? ErrorCode.Success : ErrorCode.BadApiKey;
            }
        }
    }
}
