/*
 * Holds the API key GUIDs for each known client kind, plus a registry of third-party keys, and
 * maps a key back to a readable name.
 */
using System;
using System.Collections.Generic;
using Renvetec.Api.Common.Results;

namespace Renvetec.Common
{
	public static class ApiKeys
	{
		public static Guid LocalServer { get; set; }

		public static Guid CloudServer { get; set; }

		public static Guid Unity { get; set; }

		public static Guid Admin { get; set; }

	    public static Guid Monitoring { get; set; }

        public static IDictionary<Guid, CheckThirdPartyResult> ThirdParties { get; private set; }

		/// <summary>
		/// Checks the fixed keys in the order Admin, LocalServer, CloudServer, Unity, Monitoring,
		/// so the earlier name wins if two keys share a value. An unknown key comes back as its
		/// GUID string.
		/// </summary>
		public static string GetApiName(Guid apiKeyGuid)
		{
			if (apiKeyGuid == Admin)
				return "Admin";
			if (apiKeyGuid == LocalServer)
				return "LocalServer";
			if (apiKeyGuid == CloudServer)
				return "CloudServer";
			if (apiKeyGuid == Unity)
				return "Unity";
            if (apiKeyGuid == Monitoring)
                return "Monitoring";
            if (ThirdParties != null && ThirdParties.ContainsKey(apiKeyGuid))
				return ThirdParties[apiKeyGuid].Name;
			return apiKeyGuid.ToString();
		}

		static ApiKeys()
		{
			ThirdParties = new Dictionary<Guid, CheckThirdPartyResult>();
		}
	}
}
