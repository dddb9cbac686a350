// Stand-in for the Facebook SDK for Unity (sign-in and sharing service), which can't be had here.
// Init calls back, Login logs the player in, and Feed, AppRequest and API print what would be
// posted (Debug.Log) and hand it to their callback as the result's Text. Callbacks run at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { POST }

	public class FBResult
	{
		public string Error;
		public string Text;
	}

	public static class FB
	{
		public static bool IsLoggedIn { get; private set; }

		public static void Init(Action p_onInitComplete, Action<bool> p_onHideUnity, string p_authResponse)
		{
			Debug.Log("FB.Init");
			p_onInitComplete();
		}

		public static void Login(string p_scope, Action<FBResult> p_callback)
		{
			IsLoggedIn = true;
			Post("FB.Login: player logged in, scope " + p_scope, p_callback);
		}

		public static void Logout()
		{
			IsLoggedIn = false;
			Debug.Log("FB.Logout");
		}

		public static void Feed(string p_toId, string p_link, string p_linkName, string p_linkCaption, string p_linkDescription,
		                        string p_picture, string p_mediaSource, string p_actionName, string p_actionLink, string p_reference,
		                        Dictionary<string, string> p_properties, Action<FBResult> p_callback)
		{
			Post("FB.Feed: to '" + p_toId + "', link " + p_link + ", name '" + p_linkName + "', caption '" + p_linkCaption
			     + "', description '" + p_linkDescription + "', picture " + p_picture + ", source '" + p_mediaSource
			     + "', action '" + p_actionName + "' " + p_actionLink + ", ref " + p_reference, p_callback);
		}

		public static void AppRequest(string p_message, string[] p_to, string p_filters, string[] p_excludeIds, int? p_maxRecipients,
		                              string p_data, string p_title, Action<FBResult> p_callback)
		{
			Post("FB.AppRequest: title '" + p_title + "', message '" + p_message + "', to " + (p_to == null ? "friends chosen by the player" : string.Join(",", p_to))
			     + ", filters '" + p_filters + "', data '" + p_data + "'", p_callback);
		}

		public static void API(string p_query, HttpMethod p_method, Action<FBResult> p_callback, WWWForm p_formData)
		{
			Post("FB.API: " + p_method + " " + p_query, p_callback);
		}

		private static void Post(string p_text, Action<FBResult> p_callback)
		{
			Debug.Log(p_text);
			if (p_callback != null)
			{
				p_callback(new FBResult { Text = p_text });
			}
		}
	}
}
