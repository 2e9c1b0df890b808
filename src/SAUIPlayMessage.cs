/*
 * Shows short in-game notices through an array of message items. Slot 0 carries general messages:
 * antenna completion, picked-up items, and door or room closing countdowns. Slot 1 carries the
 * team name or the random item result. Each setter builds a localized string and hands it to the
 * item, which restarts its own tweens. A separate object message is shown on demand unless the
 * result panel is up.
 */
using UnityEngine;

public class SAUIPlayMessage : GUIBase
{
	public GameObject goObjectMessage;
	public SAUIPlayMessageItem[] uiItem;

	public Color colorRed;
	public Color colorBlue;

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		base.Show(IsShow, ePopup, eType);

		// Every Show, opening or closing, hides the object message; on open, all items are hidden
		// until a setter activates one.
		PlayObjectMessage(false);
	
		if (IsShow == true)
		{
			for (int i = 0; i < uiItem.Length; i++)
			{
				uiItem[i].gameObject.SetActive(false);
			}
		}

		return true;
	}

	#region External Method
	public void PlayObjectMessage()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().isShow == false)
		{
			goObjectMessage.SetActive(true);
		}
	}

	/// <summary>
	/// With true, the object is deactivated before PlayObjectMessage turns it back on, so it is
	/// activated afresh; with false it is only hidden.
	/// </summary>
	public void PlayObjectMessage(bool playBeginning)
	{
		if (playBeginning == true)
		{
			goObjectMessage.SetActive(false);
			PlayObjectMessage();
		}
		else
		{
			goObjectMessage.SetActive(false);
		}
	}

	public void SetMessage(string message, Color color)
	{
		uiItem[0].SetText(message, color);
	}

	public void CompleteAntennaPoint(PunTeams.Team team)
	{
		// Slot 0 gets the own-team or other-team completion text by comparing the given team with
		// the local player's, then slot 1 names the team.
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.team == team)
		{
			uiItem[0].SetText(Localization.Get("TEXT_INGAME_MSG_LIKE_POINT_COMPLETE"), Color.white);
		}
		else
		{
			uiItem[0].SetText(Localization.Get("TEXT_INGAME_MSG_LIKE_POINT_COMPLETE_OTHER"), Color.white);
		}
		_SetNameTeam(team);
	}

	public void GetItem(int playerIndex, int itemID)
	{
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer == null)
		{
			return;
		}

		// Only the local player's own pickups are announced; pickups by other player indices
		// return without a message.
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer != null && GSingletonMono<SAPlayManager>.Inst.myPlayer.index != playerIndex)
		{
			return;
		}

		SACSVInGameItem.S_Data csv = GSingleton<SACSVManager>.Inst.inGameItem.GetData(itemID);

		uiItem[0].SetText(string.Format(Localization.Get("TEXT_INGAME_MSG_GET_ITEM"), Localization.Get(csv.name.value)), Color.white);
	}

	public void CloseDoor(int time, bool roomClose)
	{
		if (roomClose == true)
		{
			uiItem[0].SetText(string.Format(Localization.Get("TEXT_BLACKOUT_CLOSE_ROOM"), time), Color.white);
		}
		else
		{
			uiItem[0].SetText(string.Format(Localization.Get("TEXT_BLACKOUT_CLOSE_DOOR"), time), Color.white);
		}

		// At the last second (time 1 or less) the fade starts at once with no delay; the next
		// SetText restores the stored delay.
		if (time <= 1)
		{
			uiItem[0].OnEndTweenShow();
			uiItem[0].tweenAlpha.delay = 0f;
		}
	}

	public void GetItemRandomSelect(int buffID)
	{
		if (buffID == 0)
		{
			uiItem[1].SetText(Localization.Get("TEXT_INGAME_ITEM_RANDOM_SELECT_1"), Color.yellow);
		}
		else
		{
			SACSVBuff.S_Data csv = GSingleton<SACSVManager>.Inst.buff.GetData(buffID);

			// Attack rate takes priority over max HP when both are set, shown as a whole percent,
			// e.g. 0.15 becomes 15; if both are zero, nothing is shown.
			if (Mathf.Approximately(csv.status.attackRate.value, 0f) == false)
			{
				uiItem[1].SetText(string.Format(Localization.Get("TEXT_INGAME_ITEM_RANDOM_SELECT_2"), (int)(csv.status.attackRate.value * 100)), Color.yellow);
			}
			else if (Mathf.Approximately(csv.status.maxHPRate.value, 0f) == false)
			{
				uiItem[1].SetText(string.Format(Localization.Get("TEXT_INGAME_ITEM_RANDOM_SELECT_3"), (int)(csv.status.maxHPRate.value * 100)), Color.yellow);

			}
		}
	}
	#endregion

	#region Private
	private void _SetNameTeam(PunTeams.Team team)
	{
		// Teams other than blue and red leave slot 1 unchanged.
		switch (team)
		{
			case PunTeams.Team.blue:
				uiItem[1].SetText(Localization.Get("TEXT_INGAME_MSG_TEAM_BLUE"), colorBlue);
				break;
			case PunTeams.Team.red:
				uiItem[1].SetText(Localization.Get("TEXT_INGAME_MSG_TEAM_RED"), colorRed);
				break;
		}
	}
	#endregion
}
