using System;
using UnityEngine;

/// <summary>
/// Social sign-in widget shared by the friend and option screens. A click signs in (through the
/// owner's connect callback, then fetches the profile and reports its id for the server's auth) or
/// signs out; LoadFriend fetches the friend list. The wait spinner covers each request.
/// </summary>
public class GUIFacebook : MonoBehaviour
{
	public SAUIWait uiWait { get; set; }

	public Action<GFaceBookManager.func> OnConnectCB { get; set; }
	public Action<bool> OnLoginCB { get; set; }
	public Action<bool> OnLogoutCB { get; set; }
	public Action<bool> OnGetFriendListCB { get; set; }
	public Action<string> OnAuthCB { get; set; }

	void OnClick()
	{
		if (GSingletonMono<GFaceBookManager>.Inst.connected)
		{
			GSingletonMono<GFaceBookManager>.Inst.Logout();
			if (null != OnLogoutCB)
				OnLogoutCB(false);
			return;
		}

		if (null == OnConnectCB)
			return;

		_ShowWait(true);
		OnConnectCB(OnLoginResultCB);
	}

	public void LoadFriend()
	{
		_ShowWait(true);
		GSingletonMono<GFaceBookManager>.Inst.LoadFriend((string error, bool IsCancelled) =>
		{
			_ShowWait(false);
			if (null != OnGetFriendListCB)
				OnGetFriendListCB(!string.IsNullOrEmpty(error) || IsCancelled);
		});
	}

	private void OnLoginResultCB(string error, bool IsCancelled)
	{
		bool IsError = !string.IsNullOrEmpty(error) || IsCancelled;
		if (null != OnLoginCB)
			OnLoginCB(IsError);

		if (IsError)
		{
			_ShowWait(false);
			return;
		}

		GSingletonMono<GFaceBookManager>.Inst.GetMyInfo((string errorInfo, bool IsCancelledInfo) =>
		{
			_ShowWait(false);
			if (string.IsNullOrEmpty(errorInfo) && !IsCancelledInfo && null != OnAuthCB)
				OnAuthCB(GSingletonMono<GFaceBookManager>.Inst.myInfo.id);
		});
	}

	private void _ShowWait(bool IsShow)
	{
		if (null != uiWait)
			uiWait.Show(IsShow, IsShow ? GUIBase.E_POPUP_TYPE.Fixed : GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
	}
}
