using System;
using System.Collections.Generic;
using Renvetec.BusinessLayer.Requests;

namespace Renvetec.BusinessLayer.Api
{
    /// <summary>
    /// Decides, per request name, whether a caller may call it. The caller is identified by api
    /// key, auth key, IP and MAC address. Also records whether each call is logged.
    /// </summary>
    public interface IRequestPrivilegeHelper
    {
        /// <summary>
        /// Permet de récupérer le dictionnaire en vue du contrôle dynamique des privilèges
        /// </summary>
        Dictionary<string, RequestPrivilegeInformation> GetRequestPrivilegeDictionary();

        /// <summary>
        /// Met a jour le dictionnaire des privilèges des REST
        /// </summary>
        bool SetRequestPrivilege(string requestName, RequestPrivilege requestMask, bool needToLog, bool isVerrified);

        /// <summary>
        /// Controle dynamique des privilèges
        /// </summary>
        bool IsAllowedToRequest(string requestName, Guid apiKey, Guid authKey, string ipAddress, string macAddress);

        /// <summary>
        /// Met a jour le dictionnaire en fonction de l'identifiant transmis
        /// </summary>
        void LogUser(string requestName, Guid authKey);

        /// <summary>
        /// True si la requête a choisi d'écrire dans la base pour chaque appel
        /// </summary>
        bool IsRequestLoggable(string requestName);
    }
}
