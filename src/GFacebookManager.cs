/*
 * Wraps the Facebook SDK in a Unity singleton that initialises the SDK on Start. Login, invite,
 * share and request dialogs all report through HandleResult. Graph API calls load the player's
 * profile, friends and scores. Dialog calls store their callback in one shared slot, so a new
 * dialog replaces any pending callback, while each Graph call keeps its own slot. Profile pictures
 * download once per URL in a coroutine and are cached as textures; callers asking for the same URL
 * meanwhile are queued until it arrives, and Logout stops the downloads and empties the cache.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Facebook.Unity;

public class GFaceBookManager : GSingletonMono<GFaceBookManager>
{
	#region Define

	/// <summary>
	/// A value type, so myInfo hands out a copy, and the Graph handler fills the fields of m_myInfo
	/// in place.
	/// </summary>
	public struct User
	{
		public string id;
		public string name;
		public int score;
		public string url;
		public bool silhouette;
	}

	public delegate void func(string error, bool IsCancelled);
	public delegate void funcProfile(User user);
	public delegate void funcTexture(string url, Texture2D texutre);

	#endregion

	#region Var

	private func m_onCallback = null;
	private func m_onFriendCallback = null;
	private func m_onMyInfoCallback = null;
	private func m_onPostScoreCallback = null;
	/// <summary>
	/// Login sets this so HandleResult follows a successful read login with a publish login. It is
	/// cleared on error or cancel, and by LoginForPublish, so the second login ends the chain.
	/// </summary>
	private bool m_IsPublishActions = false;

	User m_myInfo = new User();
	List<User> m_listFriend = new List<User>();
	Dictionary<string, Texture2D> m_hashPicture = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Callers waiting on a URL whose download is still running; an entry exists only while
	/// OnPictureCB is fetching that URL.
	/// </summary>
	Dictionary<string, List<funcTexture> > m_hashPictureCallback = new Dictionary<string, List<funcTexture> >();

	#endregion

	#region Property

	public bool connected{get{return FB.IsLoggedIn;}}
	public bool publishAction{get{ if( !FB.IsLoggedIn) return false; if( !AccessToken.CurrentAccessToken.Permissions.Contains( "publish_actions")) return false; return true;}}
	public User myInfo{get{return m_myInfo;}}
	public List<User> listFriend{get{return m_listFriend;}}

	#endregion

	#region Unity

	void Start()
	{
		FB.Init(OnInitComplete, OnHideUnity);
	}

	#endregion

	#region Method

	public void Login( func onCallback, bool IsPublishActions = true)
	{
		m_onCallback = onCallback;
		m_IsPublishActions = IsPublishActions;
		// The result goes to HandleResult, which may go on to ask for publish permission when
		// IsPublishActions is true.
		FB.LogInWithReadPermissions(new List<string>(){"public_profile", "email", "user_friends"}, HandleResult);
	}

	public void LoginForPublish( func onCallback)
	{
		m_IsPublishActions = false;
		m_onCallback = onCallback;
		FB.LogInWithPublishPermissions( new List<string>(){"publish_actions"}, HandleResult);
	}

	public void Logout()
	{
		FB.LogOut();

		// Stops pending picture downloads before the cache is cleared, so none of them adds a
		// texture or runs callbacks afterwards.
		StopAllCoroutines();
		ReleasePicture();
	}

	public void ReleasePicture()
	{
		m_hashPicture.Clear();
		m_hashPictureCallback.Clear();
	}

	public void AppInvite(string url, func onCallback, Uri previewImageUrl = null)
	{
		m_onCallback = onCallback;
		FB.Mobile.AppInvite(new Uri(url), previewImageUrl, HandleResult);
	}

	public void LoadFriend(func onCallback)
	{
		m_onFriendCallback = onCallback;
		FB.API("me/friends?fields=name,picture.width(100).height(100),scores", HttpMethod.GET, OnFriendCallback);
	}

	public void GetMyInfo(func onCallback)
	{
		m_onMyInfoCallback = onCallback;
		FB.API("me?fields=name,picture.width(100).height(100),scores", HttpMethod.GET, OnMyInfoCallback);
	}

	public void PostScore(int nScore, func onCallback)
	{
		m_onPostScoreCallback = onCallback;

		var scoreData = new Dictionary<string, string>();
		scoreData["score"] = nScore.ToString();

		FB.API("/me/scores", HttpMethod.POST, OnPostScoreCallback, scoreData);
	}

	public void Share(string url, string title, string caption, string desc, string imageUrl, func onCallback)
	{
		m_onCallback = onCallback;
		FB.FeedShare(string.Empty, new Uri(url), title, caption, desc, new Uri(imageUrl), string.Empty, HandleResult);

	}

	public void GetPicture(string url, funcTexture onSuccess)
	{
		if(string.IsNullOrEmpty(url)) return;

		Texture2D texture = null;

		if(m_hashPicture.TryGetValue(url, out texture))
		{
			if(onSuccess != null) onSuccess(url, texture);
		}
		else
		{
			List<funcTexture> list = null;

			if(m_hashPictureCallback.TryGetValue(url, out list) == false)
			{
				list = new List<funcTexture>();

				m_hashPictureCallback.Add(url, list);
			}

			list.Add(onSuccess);

			// 신규이면 콜백 실행!
			if(1 == list.Count)
			{
				// Only the first waiter starts a download. For example, three GetPicture calls for
				// one uncached URL start one coroutine, and all three callbacks run when it
				// finishes; a null onSuccess is queued too and skipped then.
				StartCoroutine( OnPictureCB( url));
			}
		}
	}

	public void Request( func onCallback,	string message, string requestID, string objectID, string data, string title)
	{
		m_onCallback = onCallback;
		FB.AppRequest(	message,
                	        OGActionType.SEND,
						objectID,
                	        requestID.Split(','),
				data, //string. optional - Additional data you may want to send.
				title, //string. optional - String that will appear in the invite dialog title.
				HandleResult);
	}

	#endregion

	void HandleResult(IResult result)
	{
		// A null result or a non-empty Error counts as failure; each outcome calls the shared
		// callback once and then clears it.
		if (result == null || !string.IsNullOrEmpty(result.Error))
		{
			var error = ( result == null ? "unknown error" : result.Error);
			m_IsPublishActions = false;

			if(m_onCallback != null) 
			{
				m_onCallback(error, false); 
				m_onCallback = null; 
			}
		}
		else if (result.Cancelled)
		{
			m_IsPublishActions = false;
			if(m_onCallback != null) 
			{
				m_onCallback(null, true); 
				m_onCallback = null;
			}
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			// A result with no error, no cancel and an empty RawResult matches no branch, so the
			// callback stays set and is not called.
			if(m_onCallback != null)
			{
				// After a read login with m_IsPublishActions set and a token without
				// publish_actions, the callback is kept and handed to LoginForPublish half a
				// second later instead of being called now.
				if(m_IsPublishActions && !AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
				{
					// 공유하기 추가!!
					Invoke("OnLoginForPublish", 0.5f);
				}
				else
				{
					m_onCallback(null, false); 
					m_onCallback = null;
				}
			}
		}
	}

	/// <summary>
	/// Runs through Invoke. LoginForPublish clears m_IsPublishActions, so the publish login's
	/// HandleResult calls the callback instead of asking again.
	/// </summary>
	void OnLoginForPublish()
	{
		LoginForPublish(m_onCallback);
	}

	void OnPostScoreCallback(IGraphResult result)
	{
		if(result != null && string.IsNullOrEmpty(result.Error))
		{
			// Unlike HandleResult, the Graph handlers leave their callback set after calling it.
			if(m_onPostScoreCallback != null) m_onPostScoreCallback( null, false);
		}
		else
		{
			var error = ( result == null ? "unknown error" : result.Error);

			if(m_onPostScoreCallback != null) m_onPostScoreCallback(error, false);
		}
	}

	void OnFriendCallback(IGraphResult result)
	{
		if(result != null && string.IsNullOrEmpty(result.Error))
		{
			var dictionary = result.ResultDictionary;
			// The casts expect the reply shape requested in LoadFriend; a missing key or a
			// different type throws here.
			var data = (List<object>)dictionary["data"];

			// The list is cleared only after a successful reply, so a failed load keeps the
			// previous friends.
			m_listFriend.Clear();

			foreach (object obj in data)
			{
				var entry = (Dictionary<string, object>)obj;
				var user = new User();

				user.id = (string)entry["id"];
				user.name = (string)entry["name"];

				var picture = (Dictionary<string,object>)( (Dictionary<string,object>)entry["picture"])["data"];

				user.url = (string)picture["url"];
				user.silhouette = (bool)picture["is_silhouette"];

				user.score = 0;

				if(entry.ContainsKey("scores"))
				{
					var scores = (Dictionary<string, object>)entry["scores"];
					var scData = (List<object>)scores["data"];

					// Each score entry overwrites the last, so entries 10 then 20 leave 20;
					// without a scores key the score stays 0.
					foreach(var sc in scData)
					{
						var emSc = (Dictionary<string, object>)sc;
						user.score = GValueParse.IntParse(emSc["score"].ToString());
					}
				}

				m_listFriend.Add(user);
			}

			if(m_onFriendCallback != null) m_onFriendCallback( null, false);
		}
		else 
		{
			var error = (result == null ? "unknown error" : result.Error);

			if(m_onFriendCallback != null) m_onFriendCallback( error, false);
		}
	}

	void OnMyInfoCallback(IGraphResult result)
	{
		if(result != null && string.IsNullOrEmpty(result.Error))
		{
			var dictionary = (Dictionary<string, object>)result.ResultDictionary;

			m_myInfo.id = (string)dictionary["id"];
			m_myInfo.name = (string)dictionary["name"];

			var picture = (Dictionary<string,object>)( (Dictionary<string,object>)dictionary["picture"])["data"];

			m_myInfo.url = (string)picture["url"];
			m_myInfo.silhouette = (bool)picture["is_silhouette"];

			m_myInfo.score = 0;

			if(dictionary.ContainsKey("scores"))
			{
				var scores = (Dictionary<string, object>)dictionary["scores"];
				var scData = (List<object>)scores["data"];

				foreach(var sc in scData)
				{
					var emSc = (Dictionary<string, object>)sc;
					m_myInfo.score = GValueParse.IntParse(emSc["score"].ToString());
				}
			}

			if(m_onMyInfoCallback != null) m_onMyInfoCallback( null, false);
		}
		else 
		{
			var error = (result == null ? "unknown error" : result.Error);

			if(m_onMyInfoCallback != null) m_onMyInfoCallback( error, false);
		}
	}

	void OnInitComplete()
	{
		FB.ActivateApp();
	}

	void OnHideUnity(bool isGameShown)
	{
		// Pauses game time while the SDK dialog covers the game and resumes it when the game is
		// shown again.
		if(isGameShown) Time.timeScale = 1;
		else            Time.timeScale = 0;
	}

	/// <summary>
	/// Starts a new request whenever the download errors or runs past five seconds of unscaled
	/// time, so the timer still counts while timeScale is 0. It ends only once the texture is
	/// cached and every waiter has been called.
	/// </summary>
	IEnumerator OnPictureCB( string url)
	{
		while(true)
		{
			var fTime = 0.0f;
			var www = new WWW(url);

			yield return null;

			while(www.isDone == false && string.IsNullOrEmpty(www.error))
			{
				fTime += Time.unscaledDeltaTime;

				if(fTime > 5.0f)
				{
					www.Dispose();
					www = null;

					break;
				}

				yield return null;
			}

			if(www != null)
			{
				if(string.IsNullOrEmpty(www.error) == false)
				{
					www.Dispose();
					www = null;

				}
				else
				{
					// Dictionary.Add throws on a duplicate key; GetPicture only starts this
					// coroutine for URLs not yet in m_hashPicture.
					m_hashPicture.Add( url, www.texture);

					List<funcTexture> list = null;

					if(m_hashPictureCallback.TryGetValue(url, out list) == true)
					{
						for(int i = 0, n = list.Count; i < n; ++i)
						{
							if(list[i] != null) list[i]( url, www.texture);
						}

						list.Clear();
					}

					// Removing the entry lets a later GetPicture start a fresh download once the
					// cache has been released.
					m_hashPictureCallback.Remove(url);

					break;
				}
			}
		}
	}
}
