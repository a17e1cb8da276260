// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi). There is no Google account
// on this machine: sign-in always fails and the local user stays signed out.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		static PlayGamesPlatform instance;
		public static bool DebugLogEnabled;

		public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

		// Makes Play Games the platform behind UnityEngine.Social.
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser => this;
		bool ILocalUser.authenticated => false;
		string IUserProfile.userName => "";
		string IUserProfile.id => "";

		public void Authenticate(Action<bool> callback)
		{
			if (DebugLogEnabled) Debug.Log("[Play Games] Authenticate: no Google account on this device");
			callback(false);
		}

		// Null while nobody is signed in, as the plugin answers.
		public string GetServerAuthCode() => null;
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		// What it asks for matters only to a Google account, and there is none.
		public class Builder
		{
			public Builder AddOauthScope(string scope) => this;
			public Builder RequestServerAuthCode(bool forceRefresh) => this;
			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}
}
