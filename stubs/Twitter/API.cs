// Plain stand-in of the account (sign-in) service: not the service itself. It issues request
// tokens, shows the authorization page's address and the PIN on the log, and grants an access
// token only for a token it issued, with that PIN.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Twitter
{
	public class API
	{
		static readonly Dictionary<string, string> issuedPins = new Dictionary<string, string>();
		static readonly System.Random rng = new System.Random();

		public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
		{
			yield return null;
			RequestTokenResponse response = new RequestTokenResponse();
			response.Token = Guid.NewGuid().ToString("N");
			response.TokenSecret = Guid.NewGuid().ToString("N");
			issuedPins[response.Token] = rng.Next(1000000, 10000000).ToString();
			callback(true, response);
		}

		public static void OpenAuthorizationPage(string requestToken)
		{
			string pin;
			issuedPins.TryGetValue(requestToken, out pin);
			Debug.Log("Authorization page: https://account.example/oauth/authorize?oauth_token=" + requestToken);
			Debug.Log("PIN: " + pin);
		}

		public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
		{
			yield return null;
			string issued;
			bool ok;
			ok = requestToken != null && issuedPins.TryGetValue(requestToken, out issued) && issued == pin;
			if (!ok)
			{
				callback(false, null);
				yield break;
			}
			issuedPins.Remove(requestToken);
			AccessTokenResponse response = new AccessTokenResponse();
			response.Token = Guid.NewGuid().ToString("N");
			response.TokenSecret = Guid.NewGuid().ToString("N");
			response.UserId = rng.Next(100000, 1000000).ToString();
			response.ScreenName = "player" + response.UserId;
			callback(true, response);
		}
	}
}
