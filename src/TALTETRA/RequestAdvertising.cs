/*
 * Requests an advertising "drop" for an integration id and returns the server's answer through the
 * callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json.Linq;

using PFExtensions;

namespace TALTETRA
{
	public class RequestAdvertising : Request
	{
		protected static string method = "advertising";
		
		public static void GetDrop(int integrationID, Action<Request.ResponseStatus, string> callback)
		{
			// Must precede GetDropQuery, because GetSignature picks its suffix from the server
			// type that is current when the query is built.
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_MOBILE);

			string query = GetDropQuery(integrationID);
			Main.instance.server.SendRequest(query, callback);
		}

		protected static string GetDropQuery(int integrationID)
		{
			var param = new Dictionary<string, string>();
			param.Add("method", method);
			param.Add("action", "drop");
			
			param.Add("integration_id", integrationID.ToString());
			
			param.Add("platform", SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform));
			
			param.Add("social_id", UserData.instance.socialID);
			
			string query = Tools.DictionaryToQueryString(GetFullQuery(param));
			return query;
		}
	}
}
