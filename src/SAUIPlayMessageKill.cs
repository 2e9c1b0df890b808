/*
 * Shows a kill or destruction notice with an icon on each side and a caption between them. While
 * visible, SAUIPlayMessageKill holds one pooled SAUIPlayMessageKillItem under tmItem and replays
 * its own fade each time it is shown. When OnEndTweenAlpha hides the panel, the item is hidden and
 * released. Player, Antenna and Defence each show the panel first, then set the caption through
 * type and fill both sides with SetData. The item looks up each side's team and icon path, loads
 * the icon and tints the team sprite.
 */
using System;
using UnityEngine;

public class SAUIPlayMessageKill : GUIBase
{
	public Transform tmItem;
	public TweenAlpha tweenAlpha;

    private SAUIPlayMessageKillItem m_uiItem = null;

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		base.Show(IsShow, ePopup, eType);

		if (IsShow == true)
		{
			// Every call restarts the panel fade, so a notice arriving before the fade ends keeps
			// the panel up longer.
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();

			// The item is fetched from the GUIManager pool once per visible period. It is placed
			// under tmItem with an identity local transform and reused by later notices until the
			// panel closes.
			if(m_uiItem == null)
			{
				if ((m_uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayMessageKillItem>(E_SHOW_TYPE.Default)) != null)
				{
					m_uiItem.tmCache.parent = tmItem;
					m_uiItem.tmCache.localPosition = Vector3.zero;
					m_uiItem.tmCache.localRotation = Quaternion.identity;
					m_uiItem.tmCache.localScale = Vector3.one;

					m_uiItem.Show(true, E_POPUP_TYPE.Fixed);
				}
			}

			// Shown again on each call so the item's mark tweens replay for every new notice.
			m_uiItem.Show(true, E_POPUP_TYPE.Fixed);
		}
		else if(m_uiItem != null)
		{
			// Dropping the reference after hiding makes the next show fetch an item from the pool
			// again.
			m_uiItem.Show(false, E_POPUP_TYPE.Total);
			m_uiItem = null;
		}

		return true;
	}

	public void Player(SAObject.E_OBJECT sendType, int sendIndex, int killIndex)
	{
        Show(true, E_POPUP_TYPE.Fixed);

        // Types other than Player, Summon and Defence keep Total, which _GetData matches to
        // nothing, so the left side gets no icon path and the neutral color.
        SAUIPlayMessageKillItem.E_TYPE eDeadType = SAUIPlayMessageKillItem.E_TYPE.Total;
        switch (sendType)
		{
            case SAObject.E_OBJECT.Player:
                eDeadType = SAUIPlayMessageKillItem.E_TYPE.Player;
                break;
            case SAObject.E_OBJECT.Summon:
                eDeadType = SAUIPlayMessageKillItem.E_TYPE.Player;
                // For a summon, killIndex is passed through the summon manager's GetPlayerIndex
                // before being used as the right side's player index.
                killIndex = GSingletonMono<SAPlayManager>.Inst.summon.GetPlayerIndex(killIndex);
                break;
            case SAObject.E_OBJECT.Defence:
                eDeadType = SAUIPlayMessageKillItem.E_TYPE.Defence;
                break;
        }

        // The caption is always the player-kill text here, and the right side is always looked up
        // as a player.
        m_uiItem.type = SAUIPlayMessageKillItem.E_TYPE.Player;
        m_uiItem.SetData(eDeadType, sendIndex, SAUIPlayMessageKillItem.E_TYPE.Player, killIndex);
	}

	public void Antenna(int sendIndex, int index)
	{
        Show(true, E_POPUP_TYPE.Fixed);

        // The left side is a player and the right side is looked up as an antenna by index.
        m_uiItem.type = SAUIPlayMessageKillItem.E_TYPE.Antenna;
        m_uiItem.SetData(SAUIPlayMessageKillItem.E_TYPE.Player, sendIndex, SAUIPlayMessageKillItem.E_TYPE.Antenna, index);
	}

	public void Defence(int sendIndex, int index)
	{
        Show(true, E_POPUP_TYPE.Fixed);

        m_uiItem.type = SAUIPlayMessageKillItem.E_TYPE.Defence;
        m_uiItem.SetData(SAUIPlayMessageKillItem.E_TYPE.Player, sendIndex, SAUIPlayMessageKillItem.E_TYPE.Defence, index);
	}

	/// <summary>
	/// Hiding the panel also hides and releases the pooled item through Show.
	/// </summary>
	public void OnEndTweenAlpha()
	{
        Show(false, E_POPUP_TYPE.Total);
    }
}

public class SAUIPlayMessageKillItem : GUIBase
{
    public enum E_TYPE
    {
        Player,
        Antenna,
        Defence,

        Total
    }

    public UITexture uiTextureLeft = null;
    public UISprite uiSpriteLeftTeam = null;
    public UITexture uiTextureRight = null;
    public UISprite uiSpriteRightTeam = null;
    public UILabel uiLabelText = null;

	public TweenScale tweenScaleMark = null;
	public TweenScale tweenAlphaMark = null;

    public Color colorRed;
    public Color colorBlue;
	public Color colorNone;

    /// <summary>
    /// Write-only: setting it only changes the caption text, and Total leaves the previous caption
    /// in place.
    /// </summary>
    public E_TYPE type
    {
        set
        {
            switch (value)
            {
                case E_TYPE.Player:
                    uiLabelText.text = Localization.Get("TEXT_INGAME_KILL_USER");
                    break;
                case E_TYPE.Antenna:
                    uiLabelText.text = Localization.Get("TEXT_INGAME_DESTROY_ANTENNA");
                    break;
                case E_TYPE.Defence:
                    uiLabelText.text = Localization.Get("TEXT_INGAME_DESTROY_DEFENCE");
                    break;
            }
        }
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

		// Both mark tweens restart from the beginning on every show.
		if (IsShow == true)
		{
			tweenScaleMark.ResetToBeginning();
			tweenScaleMark.PlayForward();

			tweenAlphaMark.ResetToBeginning();
			tweenAlphaMark.PlayForward();
		}

        return true;
    }

	/// <summary>
	/// Both sides are filled the same way: resolve team and icon path, load the texture from
	/// Resources, then tint the team sprite. A failed lookup leaves an empty path and team none,
	/// which tints with colorNone.
	/// </summary>
	public void SetData(E_TYPE typeLeft, int indexLeft, E_TYPE typeRight, int indexRight)
    {
        PunTeams.Team eTeam = PunTeams.Team.none;
        string spriteName = string.Empty;

        _GetData(typeLeft, indexLeft, out eTeam, out spriteName);
        uiTextureLeft.mainTexture = Resources.Load<Texture>(spriteName);
        _UpdateTeamColor(uiSpriteLeftTeam, eTeam);

        _GetData(typeRight, indexRight, out eTeam, out spriteName);
        uiTextureRight.mainTexture = Resources.Load<Texture>(spriteName);
        _UpdateTeamColor(uiSpriteRightTeam, eTeam);
    }

    #region Private
    private void _GetData(E_TYPE type, int index, out PunTeams.Team team, out string spriteName)
    {
        team = PunTeams.Team.none;
        spriteName = string.Empty;

        switch (type)
        {
            // FindPlayer
            case E_TYPE.Player:
                {
                    SAObjectPlayer player = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(index);
                    if (player != null)
                    {
                        // In FreeForAll mode colors are relative: the local player shows blue and
                        // everyone else red; other modes use the player's own team.
                        if(GSingletonMono<SAPlayManager>.Inst.csvMap.mode.value == SACSVMap.E_MODE.FreeForAll)
                        {
                            if(GSingletonMono<SAPlayManager>.Inst.myPlayer == player)
                            {
                                team = PunTeams.Team.blue;
                            }
                            else
                            {
                                team = PunTeams.Team.red;
                            }
                        }
                        else
                        {
                            team = player.team;
                        }
                        // The icon path comes from the character table's icon field; icon "x"
                        // loads UI/Textures/Char/x.
                        spriteName = string.Format("UI/Textures/Char/{0}", player.csvChar.icon.value);
                        
                    }
                }
                break;
            // FindAntenna
            case E_TYPE.Antenna:
                {
                    if(GSingletonMono<SAPlayManager>.Inst.map != null)
                    {
                        // Antenna and defence lookups both go through the current map viewed as
                        // SAMapAntenna.
                        SAMapAntenna mapAntenna = GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna;

                        SAMapObjectAntenna objectAntenna = mapAntenna.FindAntenna(index);

                        if (objectAntenna != null)
                        {
                            team = objectAntenna.team;

                            // Any team other than blue, including none, gets the red icon; the
                            // same holds for defences.
                            if (team == PunTeams.Team.blue)
                            {
                                spriteName = "UI/Textures/Object/icon_ingame_anttenna_blue";
                            }
                            else
                            {
                                spriteName = "UI/Textures/Object/icon_ingame_antenna_red";
                            }
                        }
                    }
                }
                break;
            case E_TYPE.Defence:
                {
                    if (GSingletonMono<SAPlayManager>.Inst.map != null)
                    {
                        SAMapAntenna mapAntenna = GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna;

                        SAMapObjectDefence objectDefence = mapAntenna.FindDefence(index);

                        if (objectDefence != null)
                        {
                            team = objectDefence.team;

                            if (team == PunTeams.Team.blue)
                            {
                                spriteName = "UI/Textures/Object/icon_ingame_defence_blue";
                            }
                            else
                            {
                                spriteName = "UI/Textures/Object/icon_ingame_defence_red";
                            }
                        }
                    }
                }
                break;
        }
    }

	private void _UpdateTeamColor(UISprite uiSpriteBG, PunTeams.Team team)
	{
		// Red and blue use their configured colors; any other team gets colorNone.
		switch (team)
		{
			case PunTeams.Team.red:
				uiSpriteBG.color = colorRed;
				break;
			case PunTeams.Team.blue:
				uiSpriteBG.color = colorBlue;
				break;
			default:
				uiSpriteBG.color = colorNone;
				break;
		}
	}
	#endregion
}
