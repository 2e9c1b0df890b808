// Stand-in for the Facebook SDK for Unity (Facebook.Unity): no Facebook account here, so never logged in; every login or dialog is cancelled and Graph calls answer an OAuth error; results on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<in T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }
	public enum OGActionType { SEND, ASKFOR, TURN }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IAppInviteResult : IResult { }

	internal sealed class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppInviteResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }

		public static Result Cancel() { return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}", ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } }; }
		public static Result NotLoggedIn() { return new Result { Error = "An active access token must be used to query information about the current user.", RawResult = "{\"error\":{\"type\":\"OAuthException\",\"code\":2500}}" }; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : IResult
		{
			if (callback != null) Engine.Post(() => callback((T)(IResult)result));
		}

		/// <summary>
		/// onHideUnity is ignored and never called. The Facebook SDK calls it when one of its views
		/// hides the game and again when the game shows. Here init completion still arrives later,
		/// on the frame loop.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			Engine.Post(() => onInitComplete?.Invoke());
		}

		/// <summary>
		/// Only writes a log line. The SDK's ActivateApp logs an app-activation event to Facebook's
		/// App Events.
		/// </summary>
		public static void ActivateApp() { Debug.Log("[Facebook] app activated"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { Answer(callback, Result.Cancel()); }

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { Answer(callback, Result.Cancel()); }

		public static void LogOut() { }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Answer(callback, Result.NotLoggedIn());
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback = null)
		{
			Answer(callback, Result.Cancel());
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback = null)
		{
			Answer(callback, Result.Cancel());
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null) { Answer(callback, Result.Cancel()); }
		}
	}
}
