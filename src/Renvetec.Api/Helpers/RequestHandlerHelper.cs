/*
 * Checks whether one incoming request may proceed. Init stores the request, the response and the
 * request DTO. IsAllowedToRequest reads the ApiKey, AuthKey and MacAddress from the DTO by
 * reflection, asks IRequestPrivilegeHelper for a decision and logs the user when that helper says
 * so. EndRequest closes the response with a status code. Init must run first, or
 * IsAllowedToRequest returns false.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using ServiceStack.Web;
using Renvetec.BusinessLayer.Api;
using Renvetec.Framework;

namespace Renvetec.Api.Helpers
{
    public class RequestHandlerHelper
    {
        IRequest _request = null;
        IResponse _response = null;
        object _object = null;
        /// <summary>
        /// Resolved through the ServiceLocator when the helper is constructed.
        /// </summary>
        public IRequestPrivilegeHelper requestPrivilegeHelper = ServiceLocator.Current.GetInstance<IRequestPrivilegeHelper>();

        public void Init(IRequest request, IResponse response, object requestObject)
        {
            _request = request;
            _response = response;
            _object = requestObject;
        }


        public bool IsInit()
        {
            return _request != null && _response != null && _object != null;
        }

        public void EndRequest(int statusCode = 403, string statusDescription = "Invalid request")
        {
            if (_response != null)
            {
                _response.StatusCode = statusCode;
                _response.StatusDescription = statusDescription;
                _response.EndRequest();
            }
        }

        public bool IsAllowedToRequest()
        {
            if (!IsInit()) return false;
            dynamic obj = _object;
            try
            {
                // The request name is the DTO type name with "Request" removed, e.g.
                // CategoriesRequest becomes Categories.
                string requestName = _object.GetType().Name.Replace("Request", String.Empty);
                Guid apiKey = Guid.Empty;
                Guid authKey = Guid.Empty;
                string macAddress = null;
                // Each key is read only if the DTO has that property; otherwise it stays
                // Guid.Empty or null. A property of another type makes the dynamic assignment
                // throw, which the catch below turns into false.
                if (_object.GetType().GetProperty("ApiKey") != null)
                    apiKey = obj.ApiKey;

                if (_object.GetType().GetProperty("AuthKey") != null)
                    authKey = obj.AuthKey;

                if (_object.GetType().GetProperty("MacAddress") != null)
                    macAddress = obj.MacAddress;

                if (!requestPrivilegeHelper.IsAllowedToRequest(requestName, apiKey, authKey, _request.RemoteIp, macAddress))
                {
                    return false;
                }

                // Logging happens only after the request has been allowed.
                if (requestPrivilegeHelper.IsRequestLoggable(requestName))
                    requestPrivilegeHelper.LogUser(requestName, authKey);
            }
            catch (Exception e)
            {

                // AuthKey and Collection are read through null-conditional reflection, so a DTO
                // without those properties logs null for them instead of throwing again.
                LogFormater.LogMessage(typeof (LogFormater), LogType.Error, _object.GetType().GetProperty("AuthKey")?.GetValue(_object)?.ToString(), _object.GetType().GetProperty("Collection")?.GetValue(_object) as string, e, new List<string> {"Erreur dans IsAllowedToRequest"});

                return false;
            }

            return true;
        }
    }
}
