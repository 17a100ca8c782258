/*
 * Implements request privileges for a local server as fixed answers: every request is allowed,
 * nothing is loggable, setting a privilege reports false, no dictionary is returned and LogUser
 * does nothing.
 */
namespace Renvetec.BusinessLayer.Api
{
    using System;
    using System.Collections.Generic;
    using Renvetec.BusinessLayer.Requests;
    
    public class LocalRequestPrivilegeHelper : IRequestPrivilegeHelper
    {
        public Dictionary<string, RequestPrivilegeInformation> GetRequestPrivilegeDictionary()
        {
            return null;
        }
        public bool SetRequestPrivilege(string requestName, RequestPrivilege requestMask, bool needToLog, bool isVerrified)
        {
            return false;
        }
        public bool IsAllowedToRequest(string requestName, Guid apiKey, Guid authKey, string ipAddress, string macAddress)
        {
            // Ignores every argument, so the API key, auth key, IP and MAC address have no effect
            // here.
            return true;
        }
        public void LogUser(string requestName, Guid authKey)
        { }
        public bool IsRequestLoggable(string requestName)
        {
            return false;
        }
    }
}
